/*
 * Turns a terminal's semicolon-separated reply text into a TerminalAppearanceInfo. Parse casts the
 * event's object to a string and hands it to DecodeReply. DecodeReply accepts only a first field
 * of exactly "reply=getip" and returns null for anything else. Each wanted field is fetched with
 * GetValueFromReply, which scans the fields for the first exact key match and returns an empty
 * string when the key is absent. A bare "unicode" field in the reply makes the project name come
 * from "uproject" instead of "project".
 */
using Peldevio.ApplicationFramework.Transfer.TargetDescription;
using CommunicationServer.Interfaces.Events;

namespace Peldevio.ApplicationFramework.Transfer.Wizards.ProjectTransfer
{
	public class UdpReplyParser
	{
		// Example reply: "reply=getip;mac=00-0d-48-11-08-69;dhcp=No;ip=192.168.3.251;mask=255255255.0;gateway=192.168.3.1;dns1=0.0.0.0;dns2=0.0.0.0;desc=bmkkk;terminal=P15-CE;project=PruebaCE;protocolversion=02;idlestate=Idle;readstate=Read;projectchecksum=C04A57E5;projectversion=2.0.4270.0"
		private static TerminalAppearanceInfo DecodeReply(string reply)
		{
			var commands = reply.Split(';');

            // The check needs a semicolon on both sides, so a "unicode" field counts only when it
            // sits between two other fields, never as the first or last one.
            var isUnicode = reply.IndexOf(";unicode;") >= 0;

			// A reply with no semicolon splits into a single element and falls through to the null
			// result.
			if (commands.Length > 1)
			{
				var firstCommand = commands[0].Split('=');
				// A first field with an extra '=' splits into three parts and is rejected. Reply
				// types other than "getip" reach no case and also end in null.
				if (firstCommand.Length == 2 && firstCommand[0] == "reply")
				{
					switch (firstCommand[1])
					{
						case "getip":
							var terminalData = new TerminalInfo();
							terminalData.MacAddress = GetValueFromReply(commands, "mac");
							// Only the exact text "Yes" sets DHCP; "No", "yes" or a missing field
							// all give false.
							terminalData.Dhcp = GetValueFromReply(commands, "dhcp") == "Yes";
							terminalData.IpAddress = GetValueFromReply(commands, "ip");
							terminalData.SubnetMask = GetValueFromReply(commands, "mask");
							terminalData.DefaultGateway = GetValueFromReply(commands, "gateway");
							terminalData.Dns1 = GetValueFromReply(commands, "dns1");
							terminalData.Dns2 = GetValueFromReply(commands, "dns2");
							terminalData.Description = GetValueFromReply(commands, "desc");
							terminalData.Brand = GetValueFromReply(commands, "brand");
							if (!string.IsNullOrEmpty(terminalData.Brand))
							{
								// When a brand is reported, show it together with the terminal name
								// as the terminal type.
								terminalData.TerminalType = string.Format("{0} ({1})", GetValueFromReply(commands, "terminal"), terminalData.Brand);
							}
							else
							{
								terminalData.TerminalType = GetValueFromReply(commands, "terminal");
							}

                            string projectName;
                            if (!isUnicode)
                                projectName = GetValueFromReply(commands, "project");
                            else
                                projectName = GetValueFromReply(commands, "uproject");

                            string protocolVersion =  GetValueFromReply(commands, "protocolversion");
                            if (!string.IsNullOrEmpty(protocolVersion))
							{
								// Protocol flags are only updated when the version field is
								// present and non-empty.
								ProtocolSupport.UpdateProtocolSupportedFlags(terminalData, protocolVersion);
							}

							// This strips any folder and the extension, so "PruebaCE.peldevio" becomes
							// "PruebaCE". A missing project gives an empty name.
							terminalData.Project = System.IO.Path.GetFileNameWithoutExtension(projectName);

							return new TerminalAppearanceInfo(terminalData);
					}
				}
			}

			return null;
		}

		private static string GetValueFromReply(string[] commands, string match)
		{
			foreach (string command in commands)
			{
				// A field whose value itself contains '=' is skipped, so "desc=a=b" splits into
				// three parts and its key reads as missing.
				var splittedCommand = command.Split('=');
				if (splittedCommand.Length == 2)
				{
					if (splittedCommand[0] == match)
					{
						// When a key repeats, the first occurrence wins.
						return splittedCommand[1];
					}
				}
			}
			return string.Empty;

		}

		public static TerminalAppearanceInfo Parse(ObjectEventArgs objectEventArgs)
		{
			return DecodeReply(objectEventArgs.Object as string);
		}
	}
}
