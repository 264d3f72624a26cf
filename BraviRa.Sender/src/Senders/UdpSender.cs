/*
 * Sends file data and periodic alive messages as UDP datagrams to one configured endpoint, using a
 * new client for each message. Init takes the Udp entry of RemoteSenders that matches the sender
 * name. It then sets port, host, address, packet size, encoding and the alive timer before
 * starting the thread. SendMessage and the timer handler both call SendingMethod through the DNS
 * flush retry policy. A true result sets Successful, and a false one leads to Waiting or, after
 * MaxSendAttempts, a failed status.
 */
namespace BraviRa.Sender.Senders
{
	using System;
	using System.Linq;
	using System.Net;
	using System.Net.Sockets;
	using System.Text;
	using BraviRa.Objects.Models.Configurations.Senders;
	using BraviRa.Objects.Models.Logger;
	using Objects.Enums;
	using Objects.Models.Configurations.Interfaces;
	using Objects.Models.EventAggregator;
	using Objects.Tokens.Interfaces;
	using System.Timers;
	using Senders.Abstracts;
	using Senders.Interfaces;
	using Utilities.Abstractions;

	public class UdpSender : RemoteSender, IUdpSender, ISender
	{
		private string _host;
		private IPAddress _ipAddress;
		private int _port;

		public UdpSender(IManualResetToken manualResetToken, ICancellationToken cancellationToken, IAliveCreator aliveCreator) : base(manualResetToken, cancellationToken, aliveCreator)
		{
		}

		/// <summary>
		/// A non-empty Host is used in preference to the parsed Ip, and the choice is made again on
		/// each call.
		/// </summary>
		private Func<string, bool> SendingMethod => !string.IsNullOrEmpty(_host) ? SendUdpMessageToHost : SendUdpMessageToAddress;

        public override void Init(IOutputs config, string senderName)
		{
			Config = config.RemoteSenders.FirstOrDefault(x => x.Name == senderName && x.SenderType == SenderType.Udp);

			if (Config == null)
			{
				Logger.Error("Cannot create sender, passed config does not match sender name");
				return;
			}

			SenderName = Config.Name;
			// Converts kilobytes to bytes, so a PacketSize of 2 gives 2048.
			PacketSize = Config.PacketSize * 1024;
			_port = Config.Port;
			_host = Config.Host;
			IPAddress.TryParse(Config.Ip, out _ipAddress);
			AliveInterval = config.AliveInterval;
			SetEncoding();
			SetAliveTimer();
			InitializeThread();
		}

		/// <summary>
		/// Errors are logged without the exception and change no file status.
		/// </summary>
		protected override void OnTimedEvent(object source, ElapsedEventArgs e)
		{
			try
			{
				GetDnsFlushRetryPolicy()
					.Execute(() => SendingMethod.Invoke(AliveCreator.GetAliveMessage().ToString()));
			}
			catch (Exception)
			{
				Logger.Error("Sender {SenderName}: Could not send alive message", SenderName);
			}
		}

		protected override void SendMessage(SenderArgs message, string outputData, int order, int count)
		{
			try
			{
				// Only the first part increments SendAttempts, so all parts of one message share a
				// single attempt.
				if (order == 1)
				{
					message.SendAttempts++;
				}

				if (!GetDnsFlushRetryPolicy().Execute(() => SendingMethod.Invoke(outputData)))
				{
					// The final failure comes only when attempts reach MaxSendAttempts. Before
					// that the status is Waiting and there is no response.
					if (message.SendAttempts >= message.MaxSendAttempts)
					{
						Logger.Error("Sender {SenderName} : Cannot send data", SenderName);
						message.StorageFile.SetSenderStatusAsFailed(SenderName);
						SendResponse();
					}
					else
					{
						Logger.Error("Sender {SenderName} : Cannot send data. Retry in {MessageSendCooldown} seconds...", SenderName, message.SendCooldown);
						message.StorageFile.SetSenderStatus(SenderName, SendingStatus.Waiting);
					}
				}

				else
				{
					Logger.Info("Sender {SenderName}: File {StorageFileName} has been sent, part {Order}/{Count}", SenderName, message.StorageFile.Name, order, count);
					Logger.Trace("Message content :\n{OutputData}", outputData);
					message.StorageFile.SetSenderStatus(SenderName, SendingStatus.Successful);
					SendResponse();
				}
			}
			catch (Exception e)
			{
				// Unlike a false send result, an exception here marks the file failed without
				// checking the attempt count.
				Logger.Error(e, "Sender {SenderName} : Cannot send data", SenderName);
				message.StorageFile.SetSenderStatusAsFailed(SenderName);
				SendResponse();
			}
		}

		private bool SendUdpMessageToAddress(string msg)
		{
			try
			{
				using (UdpClient udpClient = new UdpClient())
				{
					Logger.Trace("{SenderName} - UdpClient created", SenderName);

					// Connect on a UDP client sends no packet. It only fixes the default remote
					// endpoint that Send uses.
					udpClient.Connect(_ipAddress, _port);

					Logger.Trace("{SenderName} - UdpClient connected", SenderName);

					return WriteToClient(msg, udpClient);
				}
			}
			catch
			{
				Logger.Info("Connection with {IpAddress}:{Port} could not be established", _ipAddress, _port);
				return false;
			}
		}

		private bool SendUdpMessageToHost(string msg)
		{
			try
			{
				// Limited to IPv4, so a host that resolves only to IPv6 addresses cannot be
				// connected.
				using (UdpClient udpClient = new UdpClient(AddressFamily.InterNetwork))
				{
					Logger.Trace("{SenderName} - UdpClient created", SenderName);

					udpClient.Connect(_host, _port);

					Logger.Trace("{SenderName} - UdpClient connected", SenderName);

					return WriteToClient(msg, udpClient);
				}
			}
			catch
			{
				Logger.Info("Connection with {Host}:{Port} could not be established", _host, _port);
				return false;
			}
		}

		/// <summary>
		/// Returns true once the datagram is handed to the socket. UDP gives no delivery
		/// confirmation, so true does not mean the peer received it.
		/// </summary>
		private bool WriteToClient(string msg, UdpClient client)
		{
			byte[] bytesToSend = SenderEncoding.GetBytes(msg);

			Logger.Trace("{SenderName} - Data prepared", SenderName);

			client.Send(bytesToSend, bytesToSend.Length);

			Logger.Trace("{SenderName} - Data sent to socket", SenderName);

			return true;
		}
	}
}
