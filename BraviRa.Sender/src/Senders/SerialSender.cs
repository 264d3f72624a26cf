/*
 * Writes each file's content to a serial port, opening and closing the port around every write,
 * and sends an alive message the same way on a timer. Init has to run first: it finds the
 * configuration by name, builds the port, starts the timer and calls InitializeThread. Starting
 * the timer sends one alive message at once. Send and the timer callback share the one port, and
 * Send records each outcome on the storage file.
 */
using System;
using System.IO.Ports;
using System.Linq;
using System.Timers;
using BraviRa.Objects.Models.EventAggregator;
using BraviRa.Objects.Models.Configurations.Interfaces;
using BraviRa.Objects.Models.Configurations.Senders;
using BraviRa.Objects.Models.Logger;
using BraviRa.Objects.Tokens.Interfaces;
using BraviRa.Sender.Senders.Abstracts;
using BraviRa.Sender.Senders.Interfaces;
using BraviRa.Sender.Utilities.Abstractions;

namespace BraviRa.Sender.Senders
{
    public class SerialSender : Senders.Abstracts.Sender, ISerialSender
    {
        private SerialPort _serialPort;
        private SerialSenderModel _config;
        private readonly IAliveCreator _aliveCreator;
        private int _aliveInterval;
        private Timer _aliveTimer;

        public SerialSender(IManualResetToken manualResetToken, ICancellationToken cancellationToken, IAliveCreator aliveCreator) 
            : base(manualResetToken, cancellationToken)
        {
            _aliveCreator = aliveCreator;
        }

        public override void Init(IOutputs outputs, string senderName)
        {
            // The sender's own entry is matched by Name; when names repeat, the first match wins.
            _config = outputs.SerialSenders.FirstOrDefault(x => x.Name == senderName);

            SenderName = _config.Name;
            _serialPort = new SerialPort
                          {
                                  PortName = _config.PortName, BaudRate = _config.BaudRate, Parity = _config.Parity, DataBits = _config.DataBits, StopBits = _config.StopBits, Handshake = _config.Handshake
                          };

            _aliveInterval = outputs.AliveInterval;

            SetAliveTimer();
            InitializeThread();
        }

        public override void Send(SenderArgs message)
        {
            try
            {
                // Attempts are counted before the port is opened, so a failure on open also uses
                // up an attempt.
                message.SendAttempts++;

                // Open throws if the port is already open, for example while an alive message
                // holds it; that lands in the catch below as a failed attempt.
                _serialPort.Open();
                Logger.Trace("{SenderName} - Serial port opened", SenderName);

                // The port this call opened is closed even when the write throws, so later sends
                // and alive messages can open it again.
                try
                {
                    _serialPort.Write(message.FileContent);
                    Logger.Trace("{SenderName} - Serial port written", SenderName);
                }
                finally
                {
                    _serialPort.Close();
                    Logger.Trace("{SenderName} - Serial port closed", SenderName);
                }

                Logger.Info("Sender {SenderName}: File {StorageFileName} has been sent", SenderName, message.StorageFile.Name);
                message.StorageFile.SetSenderStatus(SenderName, Objects.Enums.SendingStatus.Successful);
                SendResponse();
            }
            catch (Exception exception)
            {
                // Once attempts reach MaxSendAttempts the file is marked failed and a response is
                // sent; before that it is only marked Waiting and no response is sent.
                if (message.SendAttempts >= message.MaxSendAttempts)
                {
                    Logger.Error(exception, "Sender {SenderName} : Cannot send data", SenderName);
                    message.StorageFile.SetSenderStatusAsFailed(SenderName);
                    SendResponse();
                }
                else
                {
                    Logger.Error(exception, "Sender {SenderName} : Cannot send data. Retry in {MessageSendCooldown} seconds...", SenderName, message.SendCooldown);
                    message.StorageFile.SetSenderStatus(SenderName, Objects.Enums.SendingStatus.Waiting);
                }
            }
        }

        private void SetAliveTimer()
        {
            // AliveInterval is in minutes, so 2 gives 120000 ms between alive messages.
            _aliveTimer = new Timer(_aliveInterval * 60000);
            _aliveTimer.Elapsed += OnTimedEvent;
            _aliveTimer.AutoReset = true;
            _aliveTimer.Enabled = true;
            // Sends the first alive message right away instead of after the first interval.
            OnTimedEvent(_aliveTimer, null);
        }

        private void OnTimedEvent(object sender, ElapsedEventArgs e)
        {
            try
            {
                _serialPort.Open();
                try
                {
                    _serialPort.Write(_aliveCreator.GetAliveMessage().ToString());
                }
                finally
                {
                    _serialPort.Close();
                }
            }
            catch (Exception)
            {
                // Failures on open or write are logged without the exception and are not retried;
                // the timer still fires at the next interval.
                Logger.Error("Sender {SenderName} : Cannot send alive message", SenderName);
            }
        }
    }
}
