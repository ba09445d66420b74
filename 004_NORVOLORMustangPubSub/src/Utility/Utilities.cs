using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Messaging;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text;

namespace NORVOLOR.Mustang.PubSub.Utility
{
    /// <summary>
    /// Provides utility functions for DDS For .Net.
    /// </summary>
    public static class Utilities
    {
        private const int InByteSize = 8;

        private const int OutByteSize = 5;

        private const string Base32Alphabet = "abcdefghijklmnopqrstuvwxyz234567";

        /// <summary>
        /// Deletes all DDS For .net related <see cref="MessageQueue" /> instances found on the local
        /// machine.
        /// </summary>
        /// <param name="forceAll">If set to true all (including system queues) will be deleted!</param>
        /// <remarks>
        /// Use of this function or any of its overloads is generally not recommended. An inopportune
        /// call will remove all local message queues setup by DDS For .Net that may be in use by other
        /// publishers and subscribers.
        /// </remarks>
        public static void DeleteMessageQueues(bool forceAll)
        {
            // Only private queues on the local machine are listed. With forceAll, every private
            // queue is deleted, not only ones created by this library.
            foreach (MessageQueue queue in MessageQueue.GetPrivateQueuesByMachine("."))
            {
                // The prefix matches both subscription queues ("NORVOLOR_" plus hex id) and
                // history queues ("NORVOLOR_h_" plus Guid).
                if (forceAll || queue.QueueName.StartsWith(@"Private$\NORVOLOR_", StringComparison.OrdinalIgnoreCase))
                {
                    // QueueName already starts with "Private$\", so prefixing ".\" forms a local
                    // path.
                    MessageQueue.Delete(@".\" + queue.QueueName);
                }
            }
        }

        /// <summary>
        /// Gets a deterministic guid for any input string
        /// </summary>
        /// <param name="inputString">the string for the guid</param>
        /// <returns></returns>
        internal static Guid GetDeterministicGuid(string inputString)
        {
            // Encoding.Default follows the system code page, so non-ASCII input can hash
            // differently across machines. The 16-byte MD5 hash matches the Guid constructor's
            // required length.
            byte[] bs = Encoding.Default.GetBytes(inputString);
            return new Guid(CryptoProvider.ComputeHash(bs));
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "n/a")]
        private static string GetEveryoneGroupName()
        {
            NTAccount account = null;
            try
            {
                // The World SID's account name is localized, so it is looked up rather than
                // hard-coded for permission calls.
                account = new SecurityIdentifier(WellKnownSidType.WorldSid, null).Translate(typeof(NTAccount)) as NTAccount;
            }
            catch (Exception)
            {
                if (Debugger.IsAttached)
                {
                    Debugger.Break();
                }
            }

            // The fallback is "Everyone" when the lookup fails; an attached debugger breaks first.
            return account?.ToString() ?? "Everyone";
        }

        /// <summary>
        /// Base32 encodes the specified text.
        /// </summary>
        /// <param name="plainText">The plan text to be encoded to base 32.</param>
        /// <returns>A base32 encoding of the specified plant text.</returns>
        /// <exception cref="System.ArgumentNullException">plainText</exception>
        /// <exception cref="System.FormatException">When <paramref name="plainText"/> can not be encoded as UTF8.</exception>
        /// <remarks>
        /// This method is necessary due to MSMQ limitations around avoiding dot characters in label names, format
        /// </remarks>
        public static string Base32Encode(string plainText)
        {
            // Output uses the lowercase alphabet with no '=' padding. A null plainText throws from
            // GetBytes.
            return ToBase32String(Encoding.UTF8.GetBytes(plainText));
        }

        /// <summary>
        /// Base32 decodes the specified Base32 encoded <paramref name="base32EncodedData"/>.
        /// </summary>
        /// <param name="base32EncodedData">The base32 data encoded.</param>
        /// <returns></returns>
        /// <exception cref="System.ArgumentNullException">base32encodedData</exception>
        /// <remarks>
        /// This method is necessary due to MSMQ limitations around avoiding dot characters in label names, format
        /// </remarks>
        public static string Base32Decode(string base32EncodedData)
        {
            byte[] decodedBytes = FromBase32String(base32EncodedData);
            return Encoding.UTF8.GetString(decodedBytes);
        }

        internal static string ToBase32String(byte[] bytes)
        {
            // base32 encoding: from http://en.wikipedia.org/wiki/Base32
            if (bytes == null)
            {
                return null;
            }

            if (bytes.Length == 0)
            {
                return string.Empty;
            }

            const int InByteSize = 8;
            const int OutByteSize = 5;

            // The capacity is a starting size only; output is ceil(8n/5) characters. For example,
            // byte 0x66 is 01100110: 01100 gives 'm', and 110 padded to 11000 gives 'y', so the
            // result is "my".
            StringBuilder builder = new StringBuilder(bytes.Length * InByteSize / OutByteSize);

            int bytesPosition = 0;
            int bytesSubPosition = 0;
            byte outputBase32Byte = 0;
            int outputBase32BytePosition = 0;

            while (bytesPosition < bytes.Length)
            {
                // This takes as many bits as fit in both the rest of the input byte and the rest
                // of the 5-bit group.
                int bitsAvailableInByte = Math.Min(InByteSize - bytesSubPosition, OutByteSize - outputBase32BytePosition);

                outputBase32Byte <<= bitsAvailableInByte;

                // The wanted bits are shifted to the bottom. Higher bits already consumed remain
                // and are cleared by the 0x1F mask.
                outputBase32Byte |= (byte)(bytes[bytesPosition] >> (InByteSize - (bytesSubPosition + bitsAvailableInByte)));

                bytesSubPosition += bitsAvailableInByte;
                if (bytesSubPosition >= InByteSize)
                {
                    bytesPosition++;
                    bytesSubPosition = 0;
                }

                outputBase32BytePosition += bitsAvailableInByte;
                if (outputBase32BytePosition >= OutByteSize)
                {
                    outputBase32Byte &= 0x1F;
                    builder.Append(Base32Alphabet[outputBase32Byte]);

                    outputBase32BytePosition = 0;
                }
            }

            // A final partial group is padded on the right with zero bits.
            if (outputBase32BytePosition > 0)
            {
                outputBase32Byte <<= (OutByteSize - outputBase32BytePosition);
                outputBase32Byte &= 0x1F;
                builder.Append(Base32Alphabet[outputBase32Byte]);
            }

            return builder.ToString();
        }

        [SuppressMessage("Microsoft.Globalization", "CA1308:NormalizeStringsToUppercase", Justification = "Required for MSMQ which uses lower case")]
        internal static byte[] FromBase32String(string base32String)
        {
            // base32 encoding: from http://en.wikipedia.org/wiki/Base32
            if (base32String == null)
            {
                return null;
            }

            if (String.IsNullOrEmpty(base32String))
            {
                return new byte[0];
            }

            const int InByteSize = 8;
            const int OutByteSize = 5;

            int bytesPosition = 0;
            int bytesSubPosition = 0;
            int base32Position = 0;
            int base32BytePosition = 0;

            // Upper-case input is accepted by lowering it first, since the alphabet is lowercase.
            string lowerCaseInput = base32String.ToLowerInvariant();
            // The length rounds down, dropping padding bits: "my" gives 2*5/8 = 1 byte. A single
            // character gives 0 bytes and is rejected.
            byte[] output = new byte[(lowerCaseInput.Length * OutByteSize) / InByteSize];
            if (output.Length == 0)
            {
                throw new ArgumentException("Specified string is not valid Base32 format because it doesn't have enough data to construct a complete byte array", "base32String");
            }

            while (bytesPosition < output.Length)
            {
                int currentBase32Byte = Base32Alphabet.IndexOf(lowerCaseInput[base32Position]);
                if (currentBase32Byte < 0)
                {
                    throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Specified string is not valid Base32 format because character \\\"{0}\\\" does not exist in Base32 alphabet", base32String[base32Position]), "base32String");
                }

                // This mirrors the encoder, moving as many bits as fit in both the character's
                // remaining 5 bits and the current output byte.
                int bitsAvailableInBase32Byte = Math.Min(OutByteSize - base32BytePosition, InByteSize - bytesSubPosition);

                output[bytesPosition] <<= bitsAvailableInBase32Byte;
                output[bytesPosition] |= (byte)(currentBase32Byte >> (OutByteSize - (base32BytePosition + bitsAvailableInBase32Byte)));

                bytesSubPosition += bitsAvailableInBase32Byte;
                if (bytesSubPosition >= InByteSize)
                {
                    bytesPosition++;
                    bytesSubPosition = 0;
                }

                base32BytePosition += bitsAvailableInBase32Byte;
                if (base32BytePosition >= OutByteSize)
                {
                    base32Position++;
                    base32BytePosition = 0;
                }
            }

            return output;
        }

        private static readonly MD5CryptoServiceProvider CryptoProvider = new MD5CryptoServiceProvider();

        /// <summary>
        /// Everyones the name of the group.
        /// </summary>
        public static string EveryoneGroupName { get; } = GetEveryoneGroupName();
    }
}
