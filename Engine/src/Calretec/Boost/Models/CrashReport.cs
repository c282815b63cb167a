/*
 * Holds one crash record as a flat set of strings, numbers and a date, which Json.NET turns into
 * an object with one key per property. Each public property reads and writes its own private field
 * with no checks, conversion or side effects, so a report carries exactly what the caller assigned
 * and nothing is derived here. The fields cover product identity, build time, operating system and
 * processor, memory figures, cultures, the outer exception and one inner exception, client address
 * and a free-text message. No call order is required: a property that is never set keeps its
 * type's default.
 */
using System;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace Calretec.Boost.Models;

public class CrashReport
{
	private string internalName;

	private string productName;

	private string version;

	/// <summary>
	/// If this is never set, it stays DateTime.MinValue, the default for the type.
	/// </summary>
	private DateTime built;

	private string os;

	private string osFriendlyName;

	private string processorName;

	private int processorCount;

	/// <summary>
	/// The memory figures are long, so a value such as 6,000,000,000 fits where an int would stop
	/// at 2,147,483,647.
	/// </summary>
	private long workingSet;

	private long totalPhys;

	private long totalVirtual;

	private long availablePhys;

	private long availableVirtual;

	private long managedMemoryConsumption;

	private string currentUICulture;

	private string currentCulture;

	private string exceptionType;

	private string exceptionMessage;

	private string exceptionStackTrace;

	/// <summary>
	/// Only one level of inner exception has fields, so deeper nesting has no place in this model.
	/// </summary>
	private string innerExceptionType;

	private string innerExceptionMessage;

	private string innerExceptionStackTrace;

	private string clientIP;

	private string message;

	/// <summary>
	/// The JsonProperty name fixes the JSON key, so renaming the C# property leaves the serialized
	/// key unchanged. Every key in this class matches its property name letter for letter.
	/// </summary>
	[JsonProperty(PropertyName = "InternalName")]
	public string InternalName
	{
		get
		{
			return internalName;
		}
		set
		{
			internalName = value;
		}
	}

	[JsonProperty(PropertyName = "ProductName")]
	public string ProductName
	{
		get
		{
			return productName;
		}
		set
		{
			productName = value;
		}
	}

	[JsonProperty(PropertyName = "Version")]
	public string Version
	{
		get
		{
			return version;
		}
		set
		{
			version = value;
		}
	}

	/// <summary>
	/// Built is the only date property, so its text form in JSON comes from whatever date handling
	/// the serializer settings apply, not from this class.
	/// </summary>
	[JsonProperty(PropertyName = "Built")]
	public DateTime Built
	{
		get
		{
			return built;
		}
		set
		{
			built = value;
		}
	}

	[JsonProperty(PropertyName = "OS")]
	public string OS
	{
		get
		{
			return os;
		}
		set
		{
			os = value;
		}
	}

	[JsonProperty(PropertyName = "OSFriendlyName")]
	public string OSFriendlyName
	{
		get
		{
			return osFriendlyName;
		}
		set
		{
			osFriendlyName = value;
		}
	}

	[JsonProperty(PropertyName = "ProcessorName")]
	public string ProcessorName
	{
		get
		{
			return processorName;
		}
		set
		{
			processorName = value;
		}
	}

	[JsonProperty(PropertyName = "ProcessorCount")]
	public int ProcessorCount
	{
		get
		{
			return processorCount;
		}
		set
		{
			processorCount = value;
		}
	}

	[JsonProperty(PropertyName = "WorkingSet")]
	public long WorkingSet
	{
		get
		{
			return workingSet;
		}
		set
		{
			workingSet = value;
		}
	}

	[JsonProperty(PropertyName = "TotalPhys")]
	public long TotalPhys
	{
		get
		{
			return totalPhys;
		}
		set
		{
			totalPhys = value;
		}
	}

	[JsonProperty(PropertyName = "TotalVirtual")]
	public long TotalVirtual
	{
		get
		{
			return totalVirtual;
		}
		set
		{
			totalVirtual = value;
		}
	}

	[JsonProperty(PropertyName = "AvailablePhys")]
	public long AvailablePhys
	{
		get
		{
			return availablePhys;
		}
		set
		{
			availablePhys = value;
		}
	}

	[JsonProperty(PropertyName = "AvailableVirtual")]
	public long AvailableVirtual
	{
		get
		{
			return availableVirtual;
		}
		set
		{
			availableVirtual = value;
		}
	}

	[JsonProperty(PropertyName = "ManagedMemoryConsumption")]
	public long ManagedMemoryConsumption
	{
		get
		{
			return managedMemoryConsumption;
		}
		set
		{
			managedMemoryConsumption = value;
		}
	}

	[JsonProperty(PropertyName = "CurrentUICulture")]
	public string CurrentUICulture
	{
		get
		{
			return currentUICulture;
		}
		set
		{
			currentUICulture = value;
		}
	}

	[JsonProperty(PropertyName = "CurrentCulture")]
	public string CurrentCulture
	{
		get
		{
			return currentCulture;
		}
		set
		{
			currentCulture = value;
		}
	}

	[JsonProperty(PropertyName = "ExceptionType")]
	public string ExceptionType
	{
		get
		{
			return exceptionType;
		}
		set
		{
			exceptionType = value;
		}
	}

	[JsonProperty(PropertyName = "ExceptionMessage")]
	public string ExceptionMessage
	{
		get
		{
			return exceptionMessage;
		}
		set
		{
			exceptionMessage = value;
		}
	}

	[JsonProperty(PropertyName = "ExceptionStackTrace")]
	public string ExceptionStackTrace
	{
		get
		{
			return exceptionStackTrace;
		}
		set
		{
			exceptionStackTrace = value;
		}
	}

	[JsonProperty(PropertyName = "InnerExceptionType")]
	public string InnerExceptionType
	{
		get
		{
			return innerExceptionType;
		}
		set
		{
			innerExceptionType = value;
		}
	}

	[JsonProperty(PropertyName = "InnerExceptionMessage")]
	public string InnerExceptionMessage
	{
		get
		{
			return innerExceptionMessage;
		}
		set
		{
			innerExceptionMessage = value;
		}
	}

	[JsonProperty(PropertyName = "InnerExceptionStackTrace")]
	public string InnerExceptionStackTrace
	{
		get
		{
			return innerExceptionStackTrace;
		}
		set
		{
			innerExceptionStackTrace = value;
		}
	}

	[JsonProperty(PropertyName = "ClientIP")]
	public string ClientIP
	{
		get
		{
			return clientIP;
		}
		set
		{
			clientIP = value;
		}
	}

	/// <summary>
	/// Message is declared last here, while WarningReport declares it right after Version. The two
	/// classes share every key name but have no common base type.
	/// </summary>
	[JsonProperty(PropertyName = "Message")]
	public string Message
	{
		get
		{
			return message;
		}
		set
		{
			message = value;
		}
	}
}
