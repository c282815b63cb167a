namespace GraphicProcessor.Exif;

public sealed class ExifTag
{
	/// <param name="id">Id of the tag</param>
	/// <param name="fieldName">Field name of the tag</param>
	/// <param name="description">Description of the tag</param>
	public ExifTag(int id, string fieldName, string description)
	{
		// Value stays null with this overload.
		Id = id;
		Description = description;
		FieldName = fieldName;
	}

	/// <param name="id">Id of the tag</param>
	/// <param name="fieldName">Field name of the tag</param>
	/// <param name="description">Description of the tag</param>
	/// <param name="value">Value of the tag</param>
	public ExifTag(int id, string fieldName, string description, string value)
	{
		Id = id;
		Description = description;
		FieldName = fieldName;
		Value = value;
	}

	/// <param name="id">Id of the tag</param>
	/// <param name="fieldName">Field name of the tag</param>
	/// <param name="description">Description of the tag</param>
	/// <param name="value">Value of the tag</param>
	public ExifTag(int id, string fieldName, string description, ushort value)
	{
		Id = id;
		Description = description;
		FieldName = fieldName;
		// The raw number is converted to readable text by looking up the tag id and value
		// together, so the same number can read differently under different tags.
		Value = ExifTagCollection.Descriptions.Get(id, value);
	}
	#region Properties

	/// <summary> The id of the tag </summary>
	public int Id { get; }

	/// <summary> The description of the tag</summary>
	public string Description { get; private set; }

	/// <summary> The field name of the tag</summary>
	public string FieldName { get; }

	/// <summary> The value of the tag</summary>
	public string Value { get; set; }

	#endregion

	/// <summary>
	///     Returns a readable representation of the tag.
	/// </summary>
	/// <returns>A formatted string.</returns>
	public override string ToString()
	{
		return $"Description: {Description}, FieldName: {FieldName}, Value: {Value}";
	}

	/// <summary>
	///     Change description
	/// </summary>
	/// <param name="s">Description</param>
	public void SetDescription(string s)
	{
		Description = s;
	}
}
