using System;
using System.Collections.Generic;

namespace System.Windows.Media.Imaging
{
	/// <summary>
	/// BitmapMetadata helpers that replace unsupported queries with defaults and skip writes of
	/// missing values.
	/// </summary>
	public static class BitmapMetadataExtensions
	{
		#region Json

		/// <summary>
		/// Safes the get query.
		/// </summary>
		/// <param name="metadata">The metadata.</param>
		/// <param name="query">The query.</param>
		/// <param name="defaultValue">The default value.</param>
		/// <returns>The query result, or the default value if the query is not supported.</returns>
		public static object SafeGetQuery(this BitmapMetadata metadata, string query, object defaultValue = null)
		{
			try
			{
				// Only NotSupportedException is caught; any other exception still reaches the
				// caller.
				return metadata.GetQuery(query);
			}
			catch (NotSupportedException)
			{
				return defaultValue;
			}
		}


		/// <summary>
		/// Safes the get query.
		/// </summary>
		/// <typeparam name="T">The expected result type.</typeparam>
		/// <param name="metadata">The metadata.</param>
		/// <param name="query">The query.</param>
		/// <param name="defaultValue">The default value.</param>
		/// <returns>The query result, or the default value if the query is not supported.</returns>
		public static T SafeGetQuery<T>(this BitmapMetadata metadata, string query, T defaultValue = null) where T : class
		{
			try
			{
				// A result of the wrong type gives null, not defaultValue.
				return metadata.GetQuery(query) as T;
			}
			catch (NotSupportedException)
			{
				return defaultValue;
			}
		}

		/// <summary>
		/// Extracts the specified metadata into a dictionary.
		/// </summary>
		/// <param name="this">The metadata.</param>
		/// <param name="queryBase">The query prefix.</param>
		/// <param name="metadataPool">The dictionary to fill.</param>
		/// <param name="isIndented">Whether nested metadata goes into nested dictionaries.</param>
		static void Extract(this BitmapMetadata @this, string queryBase, Dictionary<string, object> metadataPool, bool isIndented)
		{
			string query;

			// Enumerating BitmapMetadata yields relative query names; each key is built by
			// prefixing the parent path.
			foreach (string name in @this)
			{
				query = queryBase + name;

				try
				{
					// Null values are stored as an empty string so each name still gets an entry.
					object subQuery = @this.GetQuery(name) ?? string.Empty;
					var subQm = subQuery as BitmapMetadata;

					if (subQm != null)
					{
						if (isIndented)
						{
							Dictionary<string, object> subDic = new Dictionary<string, object>();
							// Each nested block becomes its own dictionary under the full query
							// path.
							metadataPool.Add(query, subDic);
							Extract(subQm, query, subDic, isIndented);
						}
						else
						{
							// In flat mode the nested metadata object is stored as well as its
							// children, so every path appears in one dictionary.
							metadataPool.Add(query, subQuery);
							Extract(subQm, query, metadataPool, isIndented);
						}
					}
					else
					{
						// Dictionary.Add throws on a duplicate path; the catch below then skips
						// that entry.
						metadataPool.Add(query, subQuery);
					}
				}
				catch (Exception)
				{
				}
			}
		}

		/// <summary>
		/// Extract the specified metadata into a dictionary.
		/// </summary>
		/// <param name="metadata">The metadata.</param>
		/// <param name="indent">Whether nested metadata goes into nested dictionaries.</param>
		/// <returns>The extracted metadata.</returns>
		public static Dictionary<string, object> Extract(this BitmapMetadata metadata, bool indent = false)
		{
			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			Extract(metadata, string.Empty, dictionary, indent);
			return dictionary;
		}

		#endregion


		/// <summary>
		/// Sets the name of the meta data query if not null.
		/// </summary>
		/// <param name="metadata">The meta data.</param>
		/// <param name="query">The name of the meta data query to set.</param>
		/// <param name="value">The value to set for the specified metadata query.</param>
		public static void SetQueryIfNotNull(this BitmapMetadata metadata, string query, object value)
		{
			// Skips null values, so an existing value at that query is left in place rather than
			// cleared.
			if (value == null)
				return;
			metadata.SetQuery(query, value);
		}

		/// <summary>
		/// Sets the name of the meta data query if not null or empty.
		/// </summary>
		/// <param name="metadata">The meta data.</param>
		/// <param name="query">The name of the meta data query to set.</param>
		/// <param name="value">The value to set for the specified metadata query.</param>
		public static void SetQueryIfNotNullOrEmpty(this BitmapMetadata metadata, string query, string value)
		{
			if (string.IsNullOrEmpty(value))
				return;
			metadata.SetQuery(query, value);
		}

		/// <summary>
		/// Sets the name of the meta data query if not null or whitespace.
		/// </summary>
		/// <param name="metadata">The meta data.</param>
		/// <param name="query">The name of the meta data query to set.</param>
		/// <param name="value">The value to set for the specified metadata query.</param>
		public static void SetQueryIfNotNullOrWhiteSpace(this BitmapMetadata metadata, string query, string value)
		{
			if (string.IsNullOrWhiteSpace(value))
				return;
			metadata.SetQuery(query, value);
		}
	}
}
