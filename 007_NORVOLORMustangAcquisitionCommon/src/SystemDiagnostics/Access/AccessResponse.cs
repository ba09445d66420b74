using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using System.Linq;
using System.Security.Cryptography;

using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Security;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SystemDiagnostics.Access
{
	/// <summary>
	///  Access response
	/// </summary>
	public class AccessResponse
	{
		#region  Private members

		private const string ELEMENTNAME_ACCESS_REQUEST = "AccessRequest";
		private const string ELEMENTNAME_DURATION = "Duration";
		private const string ELEMENTNAME_FALLBACK_VALID_BOOTS = "Fallback_ValidBoots";
		private const string ELEMENTNAME_GRANT_TIME_UTC = "Grant_Time_UTC";
		private const string ELEMENTNAME_JUSTIFICATION = "Justification";
		private const string ELEMENTNAME_PROCESSOR = "Processor";
		private const string ELEMENTNAME_RESPONSE = "Response";
		private const string ELEMENTNAME_VERSION = "Version";
		private const string ELEMENTNAME_GRANTED_FEATURES = "GrantedFeatures";

		private DateTime grantTime_UTC;
		#endregion
		#region Constructors

		/// <summary>
		///		Constructor used to create Access Response XML
		/// </summary>
		public AccessResponse
		(AccessRequest accessRequest
		, Processor processor
		, DateTime grantTime_UTC
		, AccessFeature grantedFeatures
		, AccessDuration duration
		, string justification
		, int fallback_ValidBoots
		)
		{
			// Version of TS needs to be specified so that it is part of the SHA, even if not conveyed in Xml file
			Version = 1;

			// Only requests whose version equals 1 are accepted; any other version throws.
			if (accessRequest.Version != Version)
			{
				throw new InvalidOperationException(string.Format("The response version must be the same as the request version.  Request version: {0}", accessRequest.Version));
			}
			AccessRequest = accessRequest;
			Processor = processor;
			GrantTime_UTC = grantTime_UTC;
			GrantedFeatures = grantedFeatures;
			Duration = duration;
			Justification = justification;
			Fallback_ValidBoots = fallback_ValidBoots;
		}

		/// <summary>
		///		Constructor used to create an access response object, based on the contents of the element
		/// </summary>
		public AccessResponse(XElement responseElement)
		{
			if (responseElement == null)
			{
				throw new ArgumentNullException("responseElement");
			}

			// Any failure below is rethrown as InvalidDataException, keeping only the message.
			// This covers a missing element (a failed cast or null FirstNode), a bad enum name and
			// a version mismatch.
			try
			{
				// Decode version
				Version = (int)responseElement.Element(ELEMENTNAME_VERSION);

				// Decode the request contents
				AccessRequest = new AccessRequest((XElement)responseElement.Element(ELEMENTNAME_ACCESS_REQUEST).FirstNode);

				// Verify request and response have same version
				if (Version != AccessRequest.Version)
				{
					throw new FileFormatException(string.Format("The response version must be the same as the request version.  Response version: {0}, Request version: {1}", Version, AccessRequest.Version));
				}

				// Decode processor
				Processor = new Processor((XElement)responseElement.Element(ELEMENTNAME_PROCESSOR).FirstNode);

				// The explicit conversion parses XML dateTime text. The getter then converts the
				// value to UTC.
				GrantTime_UTC = (DateTime)responseElement.Element(ELEMENTNAME_GRANT_TIME_UTC);
				// Enum.Parse accepts the enum name text that the XElement property writes.
				GrantedFeatures = (AccessFeature)Enum.Parse(typeof(AccessFeature), (string)responseElement.Element(ELEMENTNAME_GRANTED_FEATURES));
				Duration = (AccessDuration)Enum.Parse(typeof(AccessDuration), (string)responseElement.Element(ELEMENTNAME_DURATION));
				Justification = (string)responseElement.Element(ELEMENTNAME_JUSTIFICATION);
				Fallback_ValidBoots = (int)responseElement.Element(ELEMENTNAME_FALLBACK_VALID_BOOTS);
			}
			catch (Exception exception)
			{
				throw new InvalidDataException("Failed to decode the access response: " + exception.Message);
			}
		}

		#endregion

		#region Properties

		/// <summary>
		///		Access request
		/// </summary>
		public AccessRequest AccessRequest { get; }

		/// <summary>
		///		Access duration
		/// </summary>
		public AccessDuration Duration { get; }

		/// <summary>
		///		Fallback_ValidBoots
		/// </summary>
		public int Fallback_ValidBoots { get; }

		/// <summary>
		///		Access Granted Features
		/// </summary>
		public AccessFeature GrantedFeatures { get; }

		/// <summary>
		///		Time the request was granted
		/// </summary>
		public DateTime GrantTime_UTC
		{
			get
			{
				// ToUniversalTime treats a value of Unspecified kind as local time and shifts it.
				// A value of Utc kind is returned unchanged.
				return grantTime_UTC.ToUniversalTime();
			}
			private set
			{
				grantTime_UTC = value;
			}
		}

		/// <summary>
		///		Explanation of why the access was granted
		/// </summary>
		public string Justification { get; }

		/// <summary>
		///		Processor information
		/// </summary>
		public Processor Processor { get; }

		/// <summary>
		///		Represents the SHA256 hash for the response, excluding the signature element
		/// </summary>
		public string SHA256
		{
			get
			{
				// The hash covers the Base64 text of the serialized XML, so any change to element
				// order or formatting changes it. The result is 32 bytes written as 64 uppercase
				// hex characters.
				var result = string.Empty;

				using (var sha256 = SHA256Managed.Create())
				{
					using (var memoryStream = new MemoryStream())
					{
						// Grab SHA that doesnt include signature

						using (var dataStream = EncodeBase64())
						{
							dataStream.CopyTo(memoryStream);
						}

						memoryStream.Seek(0, SeekOrigin.Begin);

						var rawSHA = sha256.ComputeHash(memoryStream);

						result = string.Join(string.Empty, rawSHA.Select(b => b.ToString("X02")));
					}
				}

				return result;
			}
		}

		/// <summary>
		///		Access version
		/// </summary>
		public int Version { get; }

		/// <summary>
		///		Serialization xml element
		/// </summary>
		internal XElement XElement
		{
			get
			{
				var element = new XElement(ELEMENTNAME_RESPONSE);

				// Element order fixes the bytes that SHA256 hashes. Decoding looks elements up by
				// name and does not depend on order.
				element.Add(new XElement(ELEMENTNAME_VERSION, Version));
				element.Add(new XElement(ELEMENTNAME_ACCESS_REQUEST, AccessRequest.XElement));
				element.Add(new XElement(ELEMENTNAME_GRANT_TIME_UTC, GrantTime_UTC));
				element.Add(new XElement(ELEMENTNAME_GRANTED_FEATURES, GrantedFeatures));
				element.Add(new XElement(ELEMENTNAME_DURATION, Duration));
				element.Add(new XElement(ELEMENTNAME_FALLBACK_VALID_BOOTS, Fallback_ValidBoots));
				element.Add(new XElement(ELEMENTNAME_JUSTIFICATION, Justification));
				element.Add(new XElement(ELEMENTNAME_PROCESSOR, Processor.XElement));

				return element;
			}
		}

		#endregion

		#region Public Methods

		/// <summary>
		///		Decodes a serialized access response
		/// </summary>
		public static AccessResponse Decode(uint serialNumber, System.IO.Stream stream)
		{
			try
			{
				// Load the private key from the keystore
				var privateKeyContainer = serialNumber.ToString("X6");
				// The container name is the serial number as at least six uppercase hex digits,
				// e.g. 0x1A2B → "001A2B". GetPrivateKey creates a new key pair if the container is
				// absent.
				var privateKeyXml = CryptoSecurity.GetPrivateKey(privateKeyContainer);

				using (MemoryStream memoryStreamPK = new MemoryStream())
				{
					// The writer is only flushed because disposing it would close memoryStreamPK
					// before Decrypt reads it.
					StreamWriter sw = new StreamWriter(memoryStreamPK);
					sw.Write(privateKeyXml);
					sw.Flush();
					memoryStreamPK.Seek(0, SeekOrigin.Begin);

					// Decrypt closes the caller's stream.
					using (var responseFile = CryptoSecurity.Decrypt(stream, memoryStreamPK))
					{
						return new AccessResponse(XElement.Load(responseFile));
					}
				}
			}
			catch (InvalidDataException)
			{
				// Other failures, such as a CryptographicException from a wrong key or an
				// XmlException, pass through unwrapped.
				throw;
			}
		}

		/// <summary>
		///		Decodes a serialized access response
		/// </summary>
		internal static AccessResponse DecodeBase64(System.IO.Stream stream)
		{
			try
			{
				using (StreamReader sr = new StreamReader(stream))
				{
					var base64Response = sr.ReadToEnd();
					byte[] b = Convert.FromBase64String(base64Response);
					using (var resp = new MemoryStream(b))
					{
						return new AccessResponse(XElement.Load(resp));
					}
				}
			}
			catch (InvalidDataException)
			{
				throw;
			}
			catch (Exception e)
			{
				// Unlike Decode, every failure here, including bad Base64, is wrapped as
				// InvalidDataException.
				throw new InvalidDataException("Failed to decode the access response: " + e.Message);
			}
		}

		/// <summary>
		///		Encodes the access response
		/// </summary>
		public System.IO.Stream Encode()
		{
			try
			{
				// Save this to a stream
				using (var responseFile = new MemoryStream())
				{
					XElement.Save(responseFile);
					responseFile.Seek(0, SeekOrigin.Begin);

					// The response is encrypted with the public key carried in the request, so
					// only the holder of the matching private key can read it.
					var publicKeyXml = AccessRequest.Key;

					// Save the contents to a MemoryStream
					using (var sw = new MemoryStream())
					{
						var w = new StreamWriter(sw);
						w.Write(publicKeyXml);
						w.Flush();
						sw.Seek(0, SeekOrigin.Begin);

						// Note: CryptoSecurity.Encrypt returns the data in a strm positioned at offset zero
						var encryptedStream = CryptoSecurity.Encrypt(responseFile, sw);
						encryptedStream.Seek(0, SeekOrigin.Begin);
						return encryptedStream;
					}
				}
			}
			catch
			{
			}

			// Any failure during encoding ends here, and callers get null rather than an
			// exception.
			return null;
		}

		/// <summary>
		///		Encodes the access response
		/// </summary>
		internal System.IO.Stream EncodeBase64()
		{
			try
			{
				using (var responseFile = new MemoryStream())
				{
					XElement.Save(responseFile);
					byte[] b = responseFile.ToArray();
					// Neither the writer nor sw is disposed, because disposing the writer would
					// close sw, which is returned to the caller as its owner.
					MemoryStream sw = new MemoryStream();
					var w = new StreamWriter(sw);
					var base64Response = Convert.ToBase64String(b);
					w.Write(base64Response);
					w.Flush();
					sw.Seek(0, SeekOrigin.Begin);
					return sw;
				}
			}
			catch
			{
			}

			return null;
		}

		/// <summary>
		/// Determines whether the specified Object is equal to the current Object
		/// </summary>
		/// <param name="obj">The Object to compare with the current Object</param>
		/// <returns>true if the current instance is the same type and value as the specified Object; otherwise false.</returns>
		public override bool Equals(object obj)
		{
			if (obj == null)
			{
				return false;
			}

			var other = obj as AccessResponse;

			if (other == null)
			{
				return false;
			}

			if (Version != other.Version)
			{
				return false;
			}

			if (AccessRequest != other.AccessRequest)
			{
				return false;
			}

			if (Duration != other.Duration)
			{
				return false;
			}

			if (GrantTime_UTC != other.GrantTime_UTC)
			{
				return false;
			}

			if (GrantedFeatures != other.GrantedFeatures)
			{
				return false;
			}

			// Justification is compared ignoring case. GetHashCode uses the same comparer, so
			// equal objects hash equally.
			if (!string.Equals(Justification, other.Justification, StringComparison.OrdinalIgnoreCase))
			{
				return false;
			}

			if (Processor != other.Processor)
			{
				return false;
			}

			if (Fallback_ValidBoots != other.Fallback_ValidBoots)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Returns a hash code for this instance
		/// Note: This override is to allow != and == to both work ( avoid warning CS0661 prompt on complile )
		/// </summary>
		public override int GetHashCode()
		{
			// Use the fnv 32 bit hash algorithm
			// http://en.wikipedia.org/wiki/Fowler_Noll_Vo_hash
			int hash = unchecked((int)2166136261);
			unchecked
			{
				// FNV-1-style mixing with the 32-bit offset basis and prime. unchecked lets the
				// multiply wrap instead of throwing.
				hash = (hash * 16777619) ^ Version.GetHashCode();
				hash = (hash * 16777619) ^ AccessRequest.GetHashCode();
				hash = (hash * 16777619) ^ Processor.GetHashCode();
				hash = (hash * 16777619) ^ GrantTime_UTC.GetHashCode();
				hash = (hash * 16777619) ^ GrantedFeatures.GetHashCode();
				hash = (hash * 16777619) ^ Duration.GetHashCode();
				hash = (hash * 16777619) ^ (Justification == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(Justification));
				hash = (hash * 16777619) ^ Fallback_ValidBoots.GetHashCode();
			}
			return hash;
		}

		public static bool operator ==(AccessResponse accessResponse1, AccessResponse accessResponse2)
		{
			// If both are null, or both are same instance, return true.
			if (ReferenceEquals(accessResponse1, accessResponse2))
			{
				return true;
			}

			// If one is null, but not both, return false.
			if (((object)accessResponse1 == null) || ((object)accessResponse2 == null))
			{
				return false;
			}

			// Both operands are non-null here. The (object) casts above compare references so that
			// check does not recurse into this operator.
			return accessResponse1.Equals(accessResponse2);
		}

		public static bool operator !=(AccessResponse accessResponse1, AccessResponse accessResponse2)
		{
			return (!(accessResponse1 == accessResponse2));
		}

		#endregion
	}
}
