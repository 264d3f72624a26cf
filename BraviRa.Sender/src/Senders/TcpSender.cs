/*
 * Sends file data and periodic alive messages over TCP to one configured endpoint, opening a new
 * connection for each message. Init selects the Tcp entry of RemoteSenders that matches the sender
 * name. It then sets packet size, address, host, port, encoding and the alive timer before
 * starting the thread. SendMessage and the timer handler both go through SendingMethod inside the
 * DNS flush retry policy. SendMessage turns the boolean result into a Successful, Waiting or
 * failed status for the stored file.
 */
namespace BraviRa.Sender.Senders
{
	using System;
	using System.Linq;
	using System.Net;
	using System.Net.Sockets;
	using BraviRa.Objects.Models.Configurations.Senders;
	using BraviRa.Objects.Models.Logger;
	using Objects.Enums;
	using Objects.Models.Configurations.Interfaces;
	using Objects.Models.EventAggregator;
	using Objects.Tokens.Interfaces;
	using System.Text;
	using System.Timers;
	using Senders.Abstracts;
	using Senders.Interfaces;
	using Utilities.Abstractions;

	public class TcpSender : RemoteSender, ITcpSender, ISender
	{
		private string _host;
		private IPAddress _ipAddress;
		private int _port;

		public TcpSender(IManualResetToken manualResetToken, ICancellationToken cancellationToken, IAliveCreator aliveCreator) : base(manualResetToken, cancellationToken, aliveCreator)
		{
		}

		/// <summary>
		/// Evaluated again on every use. A non-empty Host wins, and the parsed Ip is used only when
		/// Host is null or empty.
		/// </summary>
		private Func<string, bool> SendingMethod => !string.IsNullOrEmpty(_host) ? SendTcpMessageToHost : SendTcpMessageToAddress;

        public override void Init(IOutputs outputs, string senderName)
		{
			Config = outputs.RemoteSenders.FirstOrDefault(x =>
				x.Name == senderName && x.SenderType == SenderType.Tcp);

			if (Config == null)
			{
				Logger.Error("Cannot create sender, passed config does not match sender name");
				return;
			}

			// Config.PacketSize is in kilobytes, so 4 becomes 4096 bytes.
			PacketSize = Config.PacketSize * 1024;
			SenderName = Config.Name;
			// If Ip does not parse, TryParse leaves _ipAddress null.
			IPAddress.TryParse(Config.Ip, out _ipAddress);
			_host = Config.Host;
			_port = Config.Port;
			AliveInterval = outputs.AliveInterval;
			SetEncoding();
			SetAliveTimer();
			InitializeThread();
		}

		/// <summary>
		/// Alive failures are only logged, without the exception, and they set no status on any
		/// file.
		/// </summary>
		protected override void OnTimedEvent(object source, ElapsedEventArgs e)
		{
			try
			{
				var msg = AliveCreator.GetAliveMessage();

				GetDnsFlushRetryPolicy()
					.Execute(() => SendingMethod.Invoke(msg.ToString()));
			}
			catch (Exception)
			{
				Logger.Error("Sender {SenderName}: Could not send alive message", SenderName);
			}
		}

		private bool SendTcpMessageToAddress(string msg)
		{
			try
			{
				Logger.Info("Sending a message to ip address {IpAddress}:{Port}", _ipAddress, _port);

				using (TcpClient tcpClient = new TcpClient())
				{
					Logger.Trace("{SenderName} - TcpClient created", SenderName);

					tcpClient.Connect(_ipAddress, _port);

					Logger.Trace("{SenderName} - TcpClient connected", SenderName);

					return WriteToClient(msg, tcpClient);
				}
			}
			catch
			{
				Logger.Info("Connection with {IpAddress}:{Port} could not be established", _ipAddress, _port);
				return false;
			}
		}

		private bool SendTcpMessageToHost(string msg)
		{
			try
			{
				Logger.Info("Sending a message to host {Host}:{Port}", _host, _port);

				// This constructor resolves the host and connects, so both trace lines run after
				// the connection is made.
				using (TcpClient tcpClient = new TcpClient(_host, _port))
				{
					Logger.Trace("{SenderName} - TcpClient created", SenderName);

					Logger.Trace("{SenderName} - TcpClient connected", SenderName);

					return WriteToClient(msg, tcpClient);
				}
			}
			catch
			{
				Logger.Info("Connection with {Host}:{Port} could not be established", _host, _port);
				return false;
			}
		}

		/// <summary>
		/// Returns true once the bytes are written. Any write exception goes to the caller's catch,
		/// which returns false.
		/// </summary>
		private bool WriteToClient(string msg, TcpClient client)
		{
			using (NetworkStream nwStream = client.GetStream())
			{
				byte[] bytesToSend = SenderEncoding.GetBytes(msg);

				Logger.Trace("{SenderName} - TcpClient writer try to write", SenderName);

				nwStream.Write(bytesToSend, 0, bytesToSend.Length);

				return true;
			}
		}

		protected override void SendMessage(SenderArgs message, string outputData, int order, int count)
		{
			try
			{
				// Attempts are counted once per message, on its first part, so a message sent in
				// three parts counts as one attempt.
				if (order == 1)
				{
					message.SendAttempts++;
				}

				if (!GetDnsFlushRetryPolicy().Execute(() => SendingMethod.Invoke(outputData)))
				{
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
					// Runs for every part that succeeds, so a multi-part message sets Successful
					// and signals a response for each part.
					SendResponse();
				}
			}
			catch (Exception e)
			{
				// Exceptions that reach here skip the retry count and mark the file failed at
				// once.
				Logger.Error(e, "Sender {SenderName} : Cannot send data", SenderName);
				message.StorageFile.SetSenderStatusAsFailed(SenderName);
				SendResponse();
			}
		}
	}
}
