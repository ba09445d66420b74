/*
 * Converts firmware update messages between UpdateMessage objects and wire strings for two
 * protocol versions. DecodeMessage picks the parser from the caller's protocolVersion, and
 * EncodeMessage picks the writer from the message's DeviceVersion. Release34 uses plain
 * "*firmwareupdate*name|param" text and fixed status words. Release40 places a two-character
 * numeric command and "••"-separated parameters between the HEAD and TAIL markers, capped at
 * MESSAGE_SIZE. The Extract helpers read the build version or a bracketed IPv6 address from
 * decoded Release40 parameters.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Newtonsoft.Json;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SystemControl.FirmwareUpdate
{
	public static class UpdateProtocolSerializer
	{
		private const string HEAD = "»•";
		private const string TAIL = "•«";
		private const string PARAMETER_SEPARATOR = "••";

		private const int COMMAND_SIZE = 2;
		private const int MESSAGE_SIZE = 1024;
		/// <summary>
		/// This leaves 1024 - (2 + 2 + 2) = 1018 characters for parameters, so an encoded Release40
		/// message never exceeds 1024 characters.
		/// </summary>
		private static readonly int PARAMETER_SIZE = MESSAGE_SIZE - (HEAD.Length + COMMAND_SIZE + TAIL.Length);

		private static readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		private static readonly log4net.ILog logConsole = log4net.LogManager.GetLogger("Console");
		public static UpdateMessage DecodeMessage(string rawMessage, UpdateProtocolVersion protocolVersion)
		{
			if (rawMessage == null)
			{
				throw new ArgumentNullException("rawMessage");
			}

			switch (protocolVersion)
			{
				case UpdateProtocolVersion.Release34:
					return DecodeMessageV34(rawMessage);

				case UpdateProtocolVersion.Release40:
					return DecodeMessageV40(rawMessage);

				default:
					throw new ArgumentOutOfRangeException(string.Format(CultureInfo.InvariantCulture, "Cannot encode message, unknown device version: {0}", protocolVersion));
			}
		}

		public static string EncodeMessage(UpdateMessage message)
		{
			// message is an object
			if (message == null)
			{
				throw new ArgumentNullException("message");
			}

			switch (message.DeviceVersion)
			{
				case UpdateProtocolVersion.Release34:
					return EncodeMessageV34(message);

				case UpdateProtocolVersion.Release40:
					return EncodeMessageV40(message);

				default:
					throw new ArgumentOutOfRangeException(string.Format(CultureInfo.InvariantCulture, "Cannot encode message, unknown device version: {0}", message.DeviceVersion));
			}
		}

		#region V1.7
		private static UpdateMessage DecodeMessageV34(string rawMessage)
		{
			// example string "*firmwareupdate*preview|192.168.254.254:8080"
			string[] messageParts = rawMessage.Split(new[] { '|' }); // get first element
			// Only the first '|' field selects the command. For update and preview, the second
			// field is the single parameter (null if absent), and any further fields are dropped.
			switch (messageParts[0])
			{
				case "*firmwareupdate*connect":
					return new UpdateMessage(UpdateProtocolVersion.Release34, UpdateCommand.Connect);

				case "*firmwareupdate*update":
					return new UpdateMessage(UpdateProtocolVersion.Release34, UpdateCommand.Update, new[] { messageParts.Length > 1 ? messageParts[1] : null });

				case "*firmwareupdate*preview":
					return new UpdateMessage(UpdateProtocolVersion.Release34, UpdateCommand.Preview, new[] { messageParts.Length > 1 ? messageParts[1] : null });

				// The escaped literal is the two characters backslash and '0', not a NUL
				// character.
				case "quit\\0":
					return new UpdateMessage(UpdateProtocolVersion.Release34, UpdateCommand.Succeeded);

				case "failed\\0":
					return new UpdateMessage(UpdateProtocolVersion.Release34, UpdateCommand.Failed);

				case "aborted\\0":
					return new UpdateMessage(UpdateProtocolVersion.Release34, UpdateCommand.Aborted);
				default:
					// Anything unrecognised is treated as progress text and keeps the whole raw
					// string as its parameter.
					return new UpdateMessage(UpdateProtocolVersion.Release34, UpdateCommand.ProgressUpdate, new[] { rawMessage });
			}
		}

		private static string EncodeMessageV34(UpdateMessage message)
		{
			// example string "*firmwareupdate*preview|192.168.254.254:8080'
			string commandStr = "*firmwareupdate*";
			switch (message.Command)
			{
				case UpdateCommand.Connect:
					commandStr = commandStr + "connect";
					break;

				case UpdateCommand.Update:
					commandStr = commandStr + "update";
					break;

				case UpdateCommand.Preview:
					commandStr = commandStr + "preview";
					break;

				case UpdateCommand.Succeeded:
					return "quit\\0";

				case UpdateCommand.Failed:
					return "failed\\0";

				case UpdateCommand.Aborted:
					return "aborted\\0";
				default:
					// An empty command makes the method return just the parameter, which the
					// decoder reads back as ProgressUpdate.
					commandStr = string.Empty;
					break;
			}

			string parameterStr = null;
			if (message.Parameters != null)
			{
				// Only the first parameter is written.
				parameterStr = string.Join("|", new[] { message.Parameters[0] });
			}

			if (!string.IsNullOrEmpty(commandStr))
			{
				// With no parameters the result ends in a bare '|', as in
				// "*firmwareupdate*connect|", and decoding that gives an empty second field rather
				// than null.
				return commandStr + "|" + parameterStr;
			}

			return parameterStr;
		}
		#endregion

		#region V1.8, v2.0
		private static UpdateMessage DecodeMessageV40(string rawMessage)
		{
			int commandStartIdx = rawMessage.IndexOf(HEAD, StringComparison.Ordinal);
			int commandEndIdx = rawMessage.IndexOf(TAIL, StringComparison.Ordinal);

			// Both markers must be present with at least two command characters between them, and
			// the first TAIL found must not sit before the command ends.
			if (commandStartIdx < 0 || commandEndIdx < 0 || (commandEndIdx - (commandStartIdx + HEAD.Length + COMMAND_SIZE)) < 0)
			{
				log.ErrorFormat(CultureInfo.InvariantCulture, "Unknown message format: {0}", rawMessage);
				logConsole.ErrorFormat(CultureInfo.InvariantCulture, "Unknown message format: {0}", rawMessage);
				return new UpdateMessage(UpdateProtocolVersion.Release40, UpdateCommand.Unknown);
			}

			string commandStr = rawMessage.Substring(commandStartIdx + HEAD.Length, COMMAND_SIZE);
			// For example, "»•12a••b•«" gives command "12" and parameters ["a","b"]. Empty pieces
			// are removed, so "»•12•«" has no parameters.
			string[] paramStr = rawMessage.Substring(commandStartIdx + HEAD.Length + COMMAND_SIZE, commandEndIdx - (commandStartIdx + HEAD.Length + COMMAND_SIZE)).Split(new[] { PARAMETER_SEPARATOR }, StringSplitOptions.RemoveEmptyEntries);

			UpdateCommand command;
			if (!Enum.TryParse(commandStr, out command))
			{
				command = UpdateCommand.Unknown;
			}
			else if (!Enum.IsDefined(typeof(UpdateCommand), command))
			{
				// Enum.TryParse also accepts numbers that name no member, so IsDefined is needed
				// to map those to Unknown.
				command = UpdateCommand.Unknown;
			}

			if (paramStr != null && paramStr.Count() > 0)
			{
				var message = new UpdateMessage(UpdateProtocolVersion.Release40, command, paramStr);
				return message;
			}

			return new UpdateMessage(UpdateProtocolVersion.Release40, command);
		}

		private static string EncodeMessageV40(UpdateMessage message)
		{
			// The command travels as its decimal value: a value of 7 becomes " 7", and a
			// three-digit value keeps only its first two digits.
			string commandStr = string.Empty + (int)message.Command;
			if (commandStr.Length > COMMAND_SIZE)
			{
				// strip any chars over the first 2. 
				commandStr = commandStr.Substring(0, COMMAND_SIZE);
			}

			// pad to 2 chars with spaces
			commandStr = commandStr.PadLeft(COMMAND_SIZE);

			string parameterStr = null;
			if (message.Parameters != null)
			{
				parameterStr = string.Join(PARAMETER_SEPARATOR, message.Parameters);
				if (parameterStr?.Length > PARAMETER_SIZE)
				{
					// Truncation counts characters and may cut inside a parameter or a separator.
					parameterStr = parameterStr.Substring(0, PARAMETER_SIZE);
				}
			}

			return (HEAD + commandStr + parameterStr + TAIL);
		}

		/// <summary>
		/// Succeeds only for a Release40 Update message with at least two parameters; the build
		/// version is the second parameter.
		/// </summary>
		public static bool ExtractBuildVersionV40(UpdateMessage message, out string buildVersion)
		{
			buildVersion = null;

			if (message.DeviceVersion != UpdateProtocolVersion.Release40)
			{
				// incorrect message
				return false;
			}

			if (message.Parameters == null || message.Parameters.Count() <2)
			{
				return false;
			}

			if (message.Command != UpdateCommand.Update)
			{
				return false;
			}

			buildVersion = message.Parameters[1];
			return true;
		}

		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "The nop")]
		public static bool ExtractIpAddressV40(UpdateMessage message, out string formattedIpv6Address)
		{
			formattedIpv6Address = null;

			if (message.DeviceVersion != UpdateProtocolVersion.Release40)
			{
				logConsole.Error("[ExtractIpAddressV40] Incompatible device version:" + message.DeviceVersion);
				// incorrect message
				return false;
			}

			if (message.Parameters == null || message.Parameters.Count() < 1)
			{
				logConsole.Error("[ExtractIpAddressV40] Incorrect parameters count:" + message.Parameters);
				return false;
			}

			if (message.Command != UpdateCommand.Update && message.Command != UpdateCommand.Preview)
			{
				logConsole.Error("[ExtractIpAddressV40] Incorrect command type:" + message.Command);
				return false;
			}

			string ipParam = message.Parameters[0];

			var rx = new Regex(".*\\[(.+?\\:.+?)\\](\\:\\d*)?(\\/?.*)");
			if (!rx.IsMatch(ipParam))
			{
				logConsole.Error("[ExtractIpAddressV40] Ip address parameter is not valid:" + ipParam);
				return false;
			}

			Match match = rx.Match(ipParam);
			string ipAddr = match.Groups[1].Value;
			string ipPort = match.Groups[2].Value; // port number, with leading ':',  outer port to connect via nat
			string afterPort = match.Groups[3].Value; // remainder after the port, e.g. a path
			//we need to clean zone index (like %0,%1) from Ipv6 address
			int percentSignIdx = ipAddr.LastIndexOf('%');
			if (percentSignIdx >= 0)
			{
				ipAddr = ipAddr.Remove(percentSignIdx);
			}

			// For the example the result is "[fe80::1]:8080/fw"; any scheme or other text before
			// the '[' is dropped.
			formattedIpv6Address = "["+ ipAddr + "]" + ipPort + afterPort;
			return true;
		}
		#endregion
	}
}
