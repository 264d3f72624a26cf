/*
 * Inserts a stored file's content into a database by calling a configured stored procedure,
 * opening a new connection for each attempt. Init picks the DatabaseSenderModel whose Name matches
 * the sender name, and it must run before Send, which reads the connection string and procedure
 * name from that model. Send counts each attempt on the message. On failure it records Waiting so
 * the file can be retried later, or marks the file failed once attempts reach MaxSendAttempts.
 */
namespace BraviRa.Sender.Senders
{
	using System;
	using System.Data.SqlClient;
	using System.Linq;
	using BraviRa.Objects.Enums;
	using BraviRa.Objects.Models.Configurations.Interfaces;
	using BraviRa.Objects.Models.Logger;
	using Objects.Models.Configurations.Senders;
	using Objects.Models.EventAggregator;
	using Objects.Tokens.Interfaces;
	using Senders.Abstracts;
	using Senders.Interfaces;

	public class DbSender : Sender, IDbSender, ISender
	{
		/// <summary>
		/// Set by Init; Send reads it without checking it first.
		/// </summary>
		private DatabaseSenderModel _config;

		public DbSender(IManualResetToken manualResetToken, ICancellationToken cancellationToken) : base(manualResetToken, cancellationToken)
		{
		}

		public override void Init(IOutputs outputs, string senderName)
		{
			_config = outputs.DatabaseSenders.FirstOrDefault(x => x.Name == senderName);

			SenderName = _config.Name;

			InitializeThread();
		}

		public override void Send(SenderArgs message)
		{
			try
			{
				// The attempt is counted before connecting, so a failure already counts. With
				// MaxSendAttempts 3, the third failing call gives 3 >= 3 and the file is marked
				// failed.
				message.SendAttempts++;

				using (SqlConnection conn = new SqlConnection(_config.ConnectionString))
				{
					Logger.Trace("{SenderName} - SqlConnection created", SenderName);

					using (SqlCommand command = new SqlCommand(_config.ProcedureName, conn))
					{
						Logger.Trace("{SenderName} - SqlCommand created", SenderName);

						command.CommandType = System.Data.CommandType.StoredProcedure;
						// The file content goes into @data and the stored file's name into
						// @ipAddress.
						command.Parameters.AddWithValue("@data", message.FileContent);
						command.Parameters.AddWithValue("@ipAddress", message.StorageFile.Name);
						conn.Open();

						Logger.Trace("{SenderName} - SqlConnection opened", SenderName);

						int result = command.ExecuteNonQuery();

						Logger.Trace("{SenderName} - command executed with results {Result}", SenderName, result);
					}

					Logger.Info("Sender {SenderName}: File {StorageFileName} has been saved into the database", SenderName, message.StorageFile.Name);
					message.StorageFile.SetSenderStatus(SenderName, SendingStatus.Successful);
					// A response is signalled only on success or once attempts run out. A
					// retryable failure just records Waiting.
					SendResponse();
				}
			}
			catch (Exception e)
			{
				if (message.SendAttempts >= message.MaxSendAttempts)
				{
					Logger.Error(e, "Sender {SenderName} : Cannot insert data into database", SenderName);
					message.StorageFile.SetSenderStatusAsFailed(SenderName);
					SendResponse();
				}

				else
				{
					Logger.Error(e, "Sender {SenderName} : Cannot insert data into database. Retry in {message.SendCooldown} seconds...", SenderName, message.SendCooldown);
					message.StorageFile.SetSenderStatus(SenderName, SendingStatus.Waiting);
				}
			}
		}
	}
}
