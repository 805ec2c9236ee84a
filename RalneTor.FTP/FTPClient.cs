using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace RalneTor.FTP
{
	public enum TransferMode
	{
		BINARY,
		ASCII
	}

	/// <summary>
	/// PASV: the client connects to the port the server names. PORT: the server connects back to
	/// a port the client listens on.
	/// </summary>
	public enum DataMode
	{
		PASV,
		PORT
	}

	/// <summary>
	/// One reply of the server: the three-digit code and the text after it.
	/// </summary>
	public class ServerReply
	{
		private string _code;
		private string _message;

		public ServerReply(string code, string message)
		{
			_code = code;
			_message = message;
		}

		public string Code
		{
			get { return _code; }
		}

		public string Message
		{
			get { return _message; }
		}
	}

	/// <summary>
	/// Raised when the server refuses a command or a transfer.
	/// </summary>
	public class CommandException : Exception
	{
		private ServerReply _reply;

		public CommandException(ServerReply reply) : base(reply.Code + " " + reply.Message)
		{
			_reply = reply;
		}

		public ServerReply Reply
		{
			get { return _reply; }
		}
	}

	/// <summary>
	/// A plain FTP client over one control connection; each transfer opens its own data
	/// connection as DataMode says.
	/// </summary>
	public class FTPClient
	{
		private TcpClient _control;
		private NetworkStream _stream;
		private StreamReader _reader;
		private int _timeout;
		private TransferMode _transferMode = TransferMode.ASCII;
		private DataMode _dataMode = DataMode.PASV;

		/// <summary>
		/// Connects and reads the greeting; a refusal raises CommandException.
		/// </summary>
		public FTPClient(string host, int port, int timeout)
		{
			_timeout = timeout;
			_control = new TcpClient();
			_control.ReceiveTimeout = timeout;
			_control.SendTimeout = timeout;
			_control.Connect(host, port);
			_stream = _control.GetStream();
			_reader = new StreamReader(_stream, Encoding.ASCII);
			Expect(ReadReply(), "220");
		}

		public TransferMode TransferMode
		{
			get { return _transferMode; }
			set
			{
				Expect(SendCMD(value == TransferMode.BINARY ? "TYPE I" : "TYPE A"), "200");
				_transferMode = value;
			}
		}

		public DataMode DataMode
		{
			get { return _dataMode; }
			set { _dataMode = value; }
		}

		public void Login(string user, string password)
		{
			ServerReply reply = SendCMD("USER " + user);
			if (reply.Code == "331")
				reply = SendCMD("PASS " + password);
			Expect(reply, "230");
		}

		public ServerReply SendCMD(string command)
		{
			byte[] line = Encoding.ASCII.GetBytes(command + "\r\n");
			_stream.Write(line, 0, line.Length);
			return ReadReply();
		}

		/// <summary>
		/// Uploads the local file under remoteName.
		/// </summary>
		public void SendSTOR(string remoteName, string localPath)
		{
			using (FileStream file = File.OpenRead(localPath))
				Transfer("STOR " + remoteName, file, true);
		}

		/// <summary>
		/// Downloads remoteName into the local file; the file is written only once the server has
		/// accepted the command.
		/// </summary>
		public void SendRECV(string remoteName, string localPath)
		{
			MemoryStream data = new MemoryStream();
			Transfer("RETR " + remoteName, data, false);
			File.WriteAllBytes(localPath, data.ToArray());
		}

		public void SendQUIT()
		{
			try
			{
				SendCMD("QUIT");
			}
			finally
			{
				_control.Close();
			}
		}

		private void Transfer(string command, Stream local, bool upload)
		{
			TcpClient data = null;
			TcpListener listener = null;
			try
			{
				if (_dataMode == DataMode.PASV)
				{
					ServerReply pasv = Expect(SendCMD("PASV"), "227");
					string[] parts = pasv.Message.Substring(pasv.Message.IndexOf('(') + 1).TrimEnd(')', '.', ' ').Split(',');
					string address = string.Join(".", parts, 0, 4);
					int port = int.Parse(parts[4]) * 256 + int.Parse(parts[5]);
					data = new TcpClient();
					data.Connect(address, port);
				}
				else
				{
					IPAddress address = ((IPEndPoint)_control.Client.LocalEndPoint).Address;
					listener = new TcpListener(address, 0);
					listener.Start();
					int port = ((IPEndPoint)listener.LocalEndpoint).Port;
					Expect(SendCMD(string.Format("PORT {0},{1},{2}", address.ToString().Replace('.', ','), port / 256, port % 256)), "200");
				}

				ServerReply reply = SendCMD(command);
				if (reply.Code != "150" && reply.Code != "125")
					throw new CommandException(reply);

				if (listener != null)
				{
					if (!listener.Server.Poll(_timeout * 1000, SelectMode.SelectRead))
						throw new IOException("The server did not open the data connection.");
					data = listener.AcceptTcpClient();
				}
				data.ReceiveTimeout = _timeout;
				data.SendTimeout = _timeout;
				NetworkStream dataStream = data.GetStream();
				if (upload)
					local.CopyTo(dataStream);
				else
					dataStream.CopyTo(local);
				data.Close();
				data = null;
				Expect(ReadReply(), "226", "250");
			}
			finally
			{
				if (data != null)
					data.Close();
				if (listener != null)
					listener.Stop();
			}
		}

		/// <summary>
		/// Reads one reply, the lines of a multi-line reply joined.
		/// </summary>
		private ServerReply ReadReply()
		{
			string line = _reader.ReadLine();
			if (line == null || line.Length < 3)
				throw new IOException("The server closed the connection.");
			string code = line.Substring(0, 3);
			StringBuilder message = new StringBuilder(line.Length > 4 ? line.Substring(4) : "");
			if (line.Length > 3 && line[3] == '-')
			{
				do
				{
					line = _reader.ReadLine();
					if (line == null)
						throw new IOException("The server closed the connection.");
					message.Append(Environment.NewLine).Append(line.StartsWith(code + " ") ? line.Substring(4) : line);
				} while (!line.StartsWith(code + " "));
			}
			return new ServerReply(code, message.ToString().Trim());
		}

		private static ServerReply Expect(ServerReply reply, params string[] codes)
		{
			if (Array.IndexOf(codes, reply.Code) < 0)
				throw new CommandException(reply);
			return reply;
		}
	}
}
