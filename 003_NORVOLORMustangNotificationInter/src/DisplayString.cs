using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Resources;
using System.Runtime.Serialization;
using System.ServiceModel;
using NORVOLOR.Mustang.Common;

namespace NORVOLOR.Mustang.Notification.Interfaces
{
	/// <summary>
	///     This is a proxy type which represents a FaultReason. The purpose of this isn't to create resources which are
	///     serialisable. Instead it provides a convenient atomic abstraction that keeps the details where they belong.
	/// </summary>
	[Serializable]
	[DataContract(Namespace = NORVOLORNamespace.NotificationNamespace)]
	public class DisplayString
	{
		public DisplayString()
		{
		}

		/// <summary>
		///     Copy ctor.
		/// </summary>
		/// <param name="other"></param>
		public DisplayString(DisplayString other)
		{
			// Builds a fresh FaultReason from the other instance's translations so later Append or
			// Prepend calls on the copy never touch the source. A default-constructed source has
			// no Reason, so copying it throws.
			Reason = new FaultReason(other.Reason.Translations);
		}

		/// <summary>
		///     Serialization friendly dictionary type (Culture Name, string) wrapper around the FaultReason protected data
		///     member.
		/// </summary>
		[System.Runtime.Serialization.DataMemberAttribute()]
		public Dictionary<string, string> Translations
		{
			// Keys are the XmlLang culture names and values the text. Two translations with the
			// same XmlLang make ToDictionary throw.
			get => Reason.Translations.ToDictionary(k => k.XmlLang, t => t.Text);
			set
			{
				// Empty or whitespace keys map to the invariant culture, whose name is the empty
				// string. Unknown culture names make GetCultureInfo throw, which rejects the whole
				// assignment.
				var textLanguages = value.Select(p => new FaultReasonText(p.Value, GetCultureInfoFromName(p.Key).Name));
				Reason = new FaultReason(textLanguages);
			}
		}

		/// <summary>
		/// Check the data held is actually holding available data.
		/// </summary>
		/// <returns>True if one of the translations is non-whitespace string, false otherwise.</returns>
		public bool ContainsDisplayData()
		{
			// Any single non-whitespace translation is enough. An instance whose Reason was never
			// set throws here, because the Translations getter reads Reason.
			return Translations != null && (Translations.Values.Any(x => string.IsNullOrWhiteSpace(x) == false));
		}

		/// <summary>
		/// Built lazily on first read and then shared by every instance. The setter replaces it for
		/// all later construction; existing instances keep the cultures they were built with.
		/// </summary>
		private static List<CultureInfo> installedCultureInfos;

		/// <summary>
		///     Last cached list of CultureInfo items generated from the supported languages.
		/// </summary>
		public static List<CultureInfo> InstalledCultureInfos
		{
			get
			{
				// The null check is not synchronized, so two threads reading at once may each
				// build the list; both results hold the same cultures.
				if (installedCultureInfos == null)
				{
					installedCultureInfos =
						SupportedLanguages.Languages.Select(x => GetCultureInfoFromName(x.CultureName)).ToList();
				}

				return installedCultureInfos;
			}
			set => installedCultureInfos = value;
		}

		[IgnoreDataMember]
		private FaultReason Reason { get; set; }

		/// <summary>
		///     Initializes a new instance of the DisplayString class from the given display text.
		/// </summary>
		/// <param name="displayText">Display text to use for all culture info.</param>
		public DisplayString(string displayText)
		{
			var list = new List<FaultReasonText>();
			// Every installed culture gets the same text, so an empty culture list leaves a
			// FaultReason with no translations.
			foreach (var cultureInfo in InstalledCultureInfos)
			{
				list.Add(new FaultReasonText(displayText, cultureInfo));
			}

			Reason = new FaultReason(list);
		}

		/// <summary>
		///     Initializes a new instance of the DisplayString class from the given resource manager and resource name, substitute
		///     any necessary pramaters.
		/// </summary>
		/// <param name="manager">Resource manager to use to retrieve resource file.</param>
		/// <param name="resourceName">Resource name to use to look up resource file item name.</param>
		/// <param name="args">Optional args to use as substitution items in the string format.</param>
		public DisplayString(ResourceManager manager, string resourceName, params object[] args)
		{
			Initialize(manager, resourceName, args);
		}

		/// <summary>
		///     Initializes a new instance of the DisplayString class from the given resource name and args, derives the resource
		///     manager and resource name from the linq expression.
		/// </summary>
		/// <param name="name">Linq expression to derive resource manager and name.</param>
		/// <param name="args">Optional args to use as substitution items in the string format.</param>
		public DisplayString(Expression<Func<string>> name, params object[] args)
		{
			var selectorMemberExpression = name.Body as MemberExpression;
			// Only a property access such as () => Resources.Name is accepted, because the
			// declaring type and member name are what locate the resource.
			if ((null == selectorMemberExpression) || !(selectorMemberExpression.Member is PropertyInfo))
			{
				throw new ArgumentException("Expected property expression");
			}

			var manager = GetResourceManagerFromMemberExpression(selectorMemberExpression);
			var resourceName = GetResourceNameFromMemberExpression(selectorMemberExpression);
			Initialize(manager, resourceName, args);
		}

		/// <summary>
		///     Initializes a new instance of the DisplayString class from the given resource manager and resource name, substitute
		///     any necessary pramaters.
		/// </summary>
		/// <param name="manager">Resource manager to use to retrieve resource file.</param>
		/// <param name="name">Resource name to use to look up resource file item name.</param>
		/// <param name="args">Optional args to use as substitution items in the string format.</param>
		private void Initialize(ResourceManager manager, string name, params object[] args)
		{
			var list = new List<FaultReasonText>();
			// Without args the resource text is used as is, so braces in it are never treated as
			// format items.
			if (args != null && args.Length > 0)
			{
				foreach (var info in InstalledCultureInfos)
				{
					// DisplayString arguments are resolved in the same culture as the text they go
					// into, so each language gets a matching inner text.
					var args1 = args.Select(x => x is DisplayString ? ((DisplayString)x).GetMatchingTranslation(info) : x);
					// The format string changes per culture, but numbers and dates in it are
					// formatted with the thread's current culture. A resource missing for a
					// culture passes null to string.Format, which throws.
					var formattedString = string.Format(CultureInfo.CurrentCulture, manager.GetString(name, info), args1.ToArray());
					list.Add(new FaultReasonText(formattedString, info));
				}
			}
			else
			{
				foreach (var info in InstalledCultureInfos)
				{
					// GetString falls back through parent cultures to the neutral resources; a
					// name found nowhere stores null text.
					list.Add(new FaultReasonText(manager.GetString(name, info), info));
				}
			}

			Reason = new FaultReason(list);
		}

		/// <summary>
		///     Retrieve a new DisplayString object with the format specified by the manager and resource name string format
		///     items.
		/// </summary>
		/// <param name="manager">Resource manager to use to retrieve resource file.</param>
		/// <param name="name">Resource name to use to look up resource file item name.</param>
		/// <param name="args">Optional args to use as substitution items in the string format.</param>
		/// <returns>A new DisplayString item.</returns>
		public static DisplayString Format(ResourceManager manager, string name, params object[] args)
		{
			var displayString = new DisplayString();
			displayString.Initialize(manager, name, args);
			return displayString;
		}

		/// <summary>
		///     Retrieve a new DisplayString object with the format specified by the linq expression and resource name
		///     string format items.
		/// </summary>
		/// <param name="name">Linq expression to derive resource manager and name.</param>
		/// <param name="args">Optional args to use as substitution items in the string format.</param>
		/// <returns>A new DisplayString item.</returns>
		public static DisplayString Format(Expression<Func<string>> name, params object[] args)
		{
			var selectorMemberExpression = name.Body as MemberExpression;
			if ((null == selectorMemberExpression) || !(selectorMemberExpression.Member is PropertyInfo))
			{
				throw new ArgumentException("Expected property expression");
			}

			var manager = GetResourceManagerFromMemberExpression(selectorMemberExpression);
			var resourceName = GetResourceNameFromMemberExpression(selectorMemberExpression);
			return Format(manager, resourceName, args);
		}

		/// <summary>
		///     You can use this method to retrieve a list of installed cultures for a particular assembly. This isn't
		///     cached so make sure you execute this only when required.
		/// </summary>
		/// <param name="assembly">Assembly to use to look for installed cultures. If null, we use ExecutingAssembly.</param>
		public static List<CultureInfo> GetInstalledCultureInfos(Assembly assembly = null)
		{
			// The invariant culture is always first, so callers have a fallback even when no
			// satellite assembly exists.
			var availableCultureInfos = new List<CultureInfo> { CultureInfo.InvariantCulture };

			if (assembly == null)
			{
				assembly = Assembly.GetExecutingAssembly();
			}

			var allCultures = CultureInfo.GetCultures(CultureTypes.AllCultures);
			foreach (var useCulture in allCultures)
			{
				try
				{
					// Cultures without a satellite assembly throw FileNotFoundException and are
					// skipped. This probes every culture the system knows, which is why the
					// summary warns against calling it often.
					var satellite = assembly.GetSatelliteAssembly(useCulture);
					availableCultureInfos.Add(useCulture);
				}
				catch (FileNotFoundException)
				{
				}
			}

			return availableCultureInfos;
		}

		/// <summary>
		///     Append a simple string to the end of the existing data.
		/// </summary>
		/// <param name="text">Text to append to the end.</param>
		public void Append(string text)
		{
			var list = new List<FaultReasonText>();
			foreach (var faultText in Reason.Translations)
			{
				list.Add(new FaultReasonText(faultText.Text + text, faultText.XmlLang));
			}

			Reason = new FaultReason(list);
		}

		/// <summary>
		///     Append a display string to the end of the existing data.
		/// </summary>
		/// <param name="text">Text to append to the end.</param>
		public void Append(DisplayString text)
		{
			var list = new List<FaultReasonText>();
			foreach (var faultText in Reason.Translations)
			{
				// SingleOrDefault throws if the other string holds the same language twice.
				// Languages present only in the other string are dropped.
				var matchingCultureInfo = text.Reason.Translations.SingleOrDefault(x => x.XmlLang == faultText.XmlLang);
				var appendText = faultText.Text;
				if (matchingCultureInfo != null)
				{
					appendText += matchingCultureInfo.Text;
				}

				list.Add(new FaultReasonText(appendText, faultText.XmlLang));
			}

			Reason = new FaultReason(list);
		}

		/// <summary>
		///     Append a display string to the end of the existing data.
		/// </summary>
		/// <param name="text">Text to append to the end.</param>
		public void AppendLine(DisplayString text)
		{
			var list = new List<FaultReasonText>();
			foreach (var faultText in Reason.Translations)
			{
				var matchingCultureInfo = text.Reason.Translations.SingleOrDefault(x => x.XmlLang == faultText.XmlLang);
				var appendText = faultText.Text;
				if (matchingCultureInfo != null)
				{
					appendText += matchingCultureInfo.Text;
				}

				// The newline is added even when the other string has no text for this language.
				list.Add(new FaultReasonText(appendText + Environment.NewLine, faultText.XmlLang));
			}

			Reason = new FaultReason(list);
		}

		/// <summary>
		///     Append a newline to the end of the displayed text.
		/// </summary>
		public void AppendLine()
		{
			var list = new List<FaultReasonText>();
			foreach (var faultText in Reason.Translations)
			{
				list.Add(new FaultReasonText(faultText.Text + Environment.NewLine, faultText.XmlLang));
			}

			Reason = new FaultReason(list);
		}

		/// <summary>
		///     Prepend a simple string to the start of the existing data.
		/// </summary>
		/// <param name="text">Text to prepend to the start.</param>
		public void Prepend(string text)
		{
			var list = new List<FaultReasonText>();
			foreach (var faultText in Reason.Translations)
			{
				list.Add(new FaultReasonText(text + faultText.Text, faultText.XmlLang));
			}

			Reason = new FaultReason(list);
		}

		/// <summary>
		///     Append a new piece of text to the end of the display text and return that.
		/// </summary>
		/// <param name="one">Existing display string instance.</param>
		/// <param name="other">Text to append to the display text.</param>
		/// <returns>New string instance with the text appended to the display string item.</returns>
		public static DisplayString operator +(DisplayString one, string other)
		{
			var copy = new DisplayString(one);
			copy.Append(other);
			return copy;
		}

		/// <summary>
		///     Prepend a new piece of text to the start of the display text and return that.
		/// </summary>
		/// <param name="one">Text to prepend to the display text.</param>
		/// <param name="other">Existing display string instance.</param>
		/// <returns>New string instance with the text prepended to the display string item.</returns>
		public static DisplayString operator +(string one, DisplayString other)
		{
			var copy = new DisplayString(other);
			copy.Prepend(one);
			return copy;
		}

		/// <summary>
		///     Append a new piece of text to the end of the display text and return that.
		/// </summary>
		/// <param name="one">Existing display string instance.</param>
		/// <param name="other">Text to append to the display string instance.</param>
		/// <returns>New display string instance with the text appended to the display string item.</returns>
		public static DisplayString operator +(DisplayString one, DisplayString other)
		{
			var copy = new DisplayString(one);
			copy.Append(other);
			return copy;
		}

		/// <summary>
		///     Static equals operator, confirms that two display strings are equal, compares the reason text strings.
		/// </summary>
		/// <param name="one">First display string item.</param>
		/// <param name="other">Second display string item.</param>
		/// <returns>True is the items are the same, false otherwise.</returns>
		public static bool operator ==(DisplayString one, DisplayString other)
		{
			// Null-safe on both sides: two nulls are equal, and a null left side never calls
			// Equals.
			return ReferenceEquals(one, null) ? ReferenceEquals(other, null) : one.Equals(other);
		}

		/// <summary>
		///     Static equals operator not, confirms that two display strings are not not equal, compares the reason text strings.
		/// </summary>
		/// <param name="one">First display string item.</param>
		/// <param name="other">Second display string item.</param>
		/// <returns>True is the items are not the same, false otherwise.</returns>
		public static bool operator !=(DisplayString one, DisplayString other)
		{
			return !(one == other);
		}

		/// <summary>
		///     Object equals override. Confirms the underlying values held by two DisplayString objects are the same.
		/// </summary>
		/// <param name="obj">Object to use to compare against.</param>
		/// <returns>True if the objects are the same, false otherwise.</returns>
		public override bool Equals(object obj)
		{
			if (ReferenceEquals(this, obj))
			{
				return true;
			}

			if (!(obj is DisplayString other))
			{
				return false;
			}

			// Comparison uses the culture-name dictionaries with ordinal text comparison, so
			// translation order does not matter but case does.
			if (Translations.Count != other.Translations.Count)
			{
				return false;
			}

			if (Translations.Keys.Any(k => !other.Translations.ContainsKey(k) ||
			                               !string.Equals(other.Translations[k], Translations[k], StringComparison.Ordinal)))
			{
				return false;
			}

			return true;
		}

		/// <summary>
		///     Generate a hash from the string values in the DisplayString reason objects.
		/// </summary>
		/// <returns>Index generated from the underlying string values in the DisplayString reason objects.</returns>
		public override int GetHashCode()
		{
			unchecked
			{
				// Mixes each key and value in dictionary enumeration order, so equal instances
				// built in a different order may hash differently.
				var hash = -1134271262;
				foreach (var pair in Translations)
				{
					// unchecked lets the multiplication wrap around on overflow instead of
					// throwing.
					hash = -1521134295 * hash + pair.Key.GetHashCode();
					hash = -1521134295 * hash + pair.Value.GetHashCode();
				}

				return hash;
			}
		}

		/// <summary>
		///     Get the display text to use for the current culture info.
		/// </summary>
		/// <returns>Best match for display resource for current culture info.</returns>
		public string GetMatchingTranslation()
		{
			// FaultReason picks the translation for the thread's current UI culture, with its own
			// fallback when there is no match.
			return Reason.GetMatchingTranslation().Text;
		}

		/// <summary>
		///     Get the display text to use for the given culture info.
		/// </summary>
		/// <returns>Best match for display resource for the given culture info.</returns>
		public string GetMatchingTranslation(CultureInfo cultureInfo)
		{
			return Reason.GetMatchingTranslation(cultureInfo).Text;
		}

		/// <summary>
		///     Get the display text to use for the givin culture info.
		/// </summary>
		/// <param name="cultureName">Culture Info string to use to retrieve resource.</param>
		/// <returns>Best match for display resource for given culture info.</returns>
		public string GetMatchingTranslation(string cultureName)
		{
			try
			{
				// Culture names that are invalid or unknown throw ArgumentException, and the
				// current-culture translation is returned instead.
				var cultureInfo = CultureInfo.GetCultureInfo(cultureName);
				var text = Reason.GetMatchingTranslation(cultureInfo);
				return text.Text;
			}
			catch (ArgumentException)
			{
				return Reason.GetMatchingTranslation().Text;
			}
		}

		/// <summary>
		///     Override ToString return the current display text (if there is some).
		/// </summary>
		/// <returns>Returns the display text to use for the current culture info if there is something.</returns>
		public override string ToString()
		{
			// A default-constructed instance has no Reason and shows as an empty string.
			return Reason != null ? GetMatchingTranslation() : string.Empty;
		}

		/// <summary>
		///     Retrieve a resource manager based on assumptions about how our linq select ResourceManager by name works.
		/// </summary>
		/// <param name="memberExpression">Linq member expression to use to retrieve resource manager.</param>
		/// <returns>Resource manager derived from resource expression.</returns>
		private static ResourceManager GetResourceManagerFromMemberExpression(MemberExpression memberExpression)
		{
			// Relies on the generated resource class exposing a static ResourceManager property,
			// which it declares internal. A type without one makes GetValue throw
			// NullReferenceException.
			var resourceManagerProperty = memberExpression.Member.DeclaringType.GetProperty("ResourceManager",
				BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance);
			var resourceManager = (ResourceManager)resourceManagerProperty.GetValue(null, null);
			return resourceManager;
		}

		/// <summary>
		///     Retrieve the resource name from a member expression in the expected format used with the populated class resources.
		/// </summary>
		/// <param name="memberExpression">Linq member expression to use to retrieve resource name.</param>
		/// <returns>Resource name derived from resource expression.</returns>
		private static string GetResourceNameFromMemberExpression(MemberExpression memberExpression)
		{
			// The property name in a generated resource class is the resource key.
			return memberExpression.Member.Name;
		}

		/// <summary>
		///     Retrieve a culture info object from the given culture name, the invariant culture if it is empty.
		/// </summary>
		/// <param name="name">Culture name to use.</param>
		/// <returns>CultureInfo object.</returns>
		private static CultureInfo GetCultureInfoFromName(string name)
		{
			return string.IsNullOrWhiteSpace(name) ? CultureInfo.InvariantCulture : CultureInfo.GetCultureInfo(name);
		}
	}
}
