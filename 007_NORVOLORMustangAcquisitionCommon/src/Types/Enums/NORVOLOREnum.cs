using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Types.Enums
{

	/// <summary>
	/// Wraps an enum so that contract serialisation writes its name as text instead of its number,
	/// so stored data does not depend on the numeric values.
	/// </summary>
	[Serializable]
	[DataContract(Namespace = "http://data.example/saturn/common/enums", Name = "NORVOLOREnum")]
	public struct NORVOLOREnum<T> where T : struct, IComparable
	{

		public NORVOLOREnum(T value)
			: this()
		{
			Value = value;
		}

		/// <summary>
		/// Single field that contains enum value
		/// DataMemberAttribute removed - enum values are serialised as strings only
		/// If NORVOLOREnum is decorated with this attribute, after serialisation name"Name"
		/// will be created containing value of wrapped enum
		/// </summary>
		[IgnoreDataMember]
		public T Value { get; set; }

		/// <summary>
		/// Used in serialisation only
		/// Enum value serialised as string
		/// </summary>
		[DataMember]
		internal string Name { get; private set; }

		/// <summary>
		/// Wraps an enum value
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		[SuppressMessage("Microsoft.Usage", "CA2225:OperatorOverloadsHaveNamedAlternates", Justification="Unknown")]
		public static implicit operator NORVOLOREnum<T>(T value)
		{
			return new NORVOLOREnum<T>(value);
		}

		/// <summary>
		/// Unwraps the wrapped enum value
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		[SuppressMessage("Microsoft.Usage", "CA2225:OperatorOverloadsHaveNamedAlternates", Justification="Unknown")]
		public static implicit operator T(NORVOLOREnum<T> value)
		{
			return value.Value;
		}

		/// <summary>
		/// This function will be called before object is serialised.
		/// Wrapped enum value will be converted from specialised enum to
		/// plain string and stored in field with DataMember attribute.
		/// </summary>
		/// <param name="context"></param>
		[OnSerializing]
		void OnSerializing(System.Runtime.Serialization.StreamingContext context)
		{
			// Filled just before writing, so Name always matches the current Value when
			// serialised.
			Name = Value.ToString();
		}

		/// <summary>
		/// This function will be called after object is deserialised.
		/// Plain string will be converted to specialised enum.
		/// If plain string does not match any of elements defined in specialised enum,
		/// 'Value' will be set to its default value
		/// </summary>
		/// <param name="context"></param>
		[OnDeserialized]
		void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
		{
			T enumValue;
			// A name missing from T (renamed or removed member, or null Name) gives default(T),
			// which is the zero value of the enum, rather than an error.
			if (Enum.TryParse(Name, out enumValue))
			{
				Value = enumValue;
			}
			else
			{
				Value = default(T);
			}
		}

		#region Operators
		public static bool operator ==(NORVOLOREnum<T> lhs, NORVOLOREnum<T> rhs)
		{
			return lhs.Equals(rhs);
		}

		public static bool operator !=(NORVOLOREnum<T> lhs, NORVOLOREnum<T> rhs)
		{
			return !(lhs == rhs);
		}

		public override bool Equals(object obj)
		{
			bool result = false;
			// Any failure, such as obj being null or of another type, is caught and makes Equals
			// return false.
			try
			{
				var item = (NORVOLOREnum<T>)obj;
				IComparable thisObj = (IComparable)Value;
				IComparable thatObj = (IComparable)item.Value;
				result = thisObj.CompareTo(thatObj) == 0;
			}
			catch { }
			return result;
		}

		public override int GetHashCode()
		{
			// This hash is built from Value alone, so two equal wrappers hash alike.
			return Value.GetHashCode();
		}
		#endregion
	}
}
