/*
 * Metadata wraps a WPF BitmapMetadata, either supplied by the caller or created for a container
 * format, and carries a list of property groups. MetadataProperty pairs a name and description
 * with a value and three lists of query paths, for reading, writing and removing. Changes to its
 * Value go through the BindableBase helper. MetadataPropertyGroup is a list of properties with a
 * name.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media.Imaging;
using System.ComponentModel;

namespace Calretec.Imaging
{
	public class Metadata
	{
		private readonly BitmapMetadata metadata;

		public Metadata(BitmapMetadata metadata)
		{
			this.metadata = metadata;
		}

		public Metadata(string containerFormat)
		{
			this.metadata = new BitmapMetadata(containerFormat);
		}

		/// <summary>
		/// A public mutable field, so callers add or remove groups on the list directly.
		/// </summary>
		public List<MetadataPropertyGroup> Groups = new List<MetadataPropertyGroup>();
	}

	public class MetadataProperty : Calretec.Controls.BindableBase
	{
		private object value;

		private List<String> readPaths;
		private List<String> writePaths;
		private List<String> removePaths;

		private String name;
		private String description;

		/// <summary>
		/// Each sequence is copied into a new list, so later changes to the caller's collections do
		/// not reach the property. A null sequence makes the List constructor throw
		/// ArgumentNullException.
		/// </summary>
		public MetadataProperty(String name, String description, IEnumerable<String> readPaths, IEnumerable<String> writePaths, IEnumerable<String> removePaths)
		{
			Name = name;
			Description = description;
			this.readPaths = new List<String>(readPaths);
			this.writePaths = new List<String>(writePaths);
			this.removePaths = new List<String>(removePaths);
		}

		/// <summary>
		/// Uses the single query as the only read, write and remove path.
		/// </summary>
		public MetadataProperty(String name, String description, String query)
			: this(name, description, new[] { query }, new[] { query }, new[] { query })
		{
		}

		public override string ToString()
		{
			return $"{Name}:{Value}";
		}

		public String Name
		{
			get
			{
				return this.name;
			}
			private set
			{
				this.name = value;
			}
		}

		public String Description
		{
			get
			{
				return this.description;
			}
			private set
			{
				this.description = value;
			}
		}

		/// <summary>
		/// Each read wraps the internal list in a new read-only view that reflects the list but
		/// cannot change it.
		/// </summary>
		public System.Collections.ObjectModel.ReadOnlyCollection<String> ReadPaths
		{
			get
			{
				return new System.Collections.ObjectModel.ReadOnlyCollection<String>(this.readPaths);
			}
		}

		public System.Collections.ObjectModel.ReadOnlyCollection<String> WritePaths
		{
			get
			{
				return new System.Collections.ObjectModel.ReadOnlyCollection<String>(this.writePaths);
			}
		}

		public System.Collections.ObjectModel.ReadOnlyCollection<String> RemovePaths
		{
			get
			{
				return new System.Collections.ObjectModel.ReadOnlyCollection<String>(this.removePaths);
			}
		}

		public object Value
		{
			get
			{
				return this.value;
			}
			set
			{
				SetAndRaisePropertyChanged(ref this.value, value, nameof(Value));
			}
		}
	}
	/// <summary>
	/// A group is itself a list, so properties are added with List methods; Name can be set only
	/// from inside the class.
	/// </summary>
	public class MetadataPropertyGroup : List<MetadataProperty>
	{
		public String Name { get; private set; }
	}
}
