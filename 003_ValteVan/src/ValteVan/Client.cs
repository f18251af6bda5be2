/*
 * A client for a remote computation server that runs a TCP session over one stream, with strings
 * and numbers in BinaryWriter/BinaryReader format. The constructor taking a MainWindow first runs
 * GetInfo, which reads a token from a temp file and the project path, project name and port from
 * two named memory-mapped files. Only if that succeeds does it connect and send a greeting. Start
 * then loops on commands from the server: it sends mesh metadata and input files, asks for each
 * step in turn, saves result files, plots progress and ends on a stop or error command. Step,
 * StopCal and the shared step map link the loop to SendNextFile and Receivefile.
 */
using IxsaVel;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Xml;

namespace ValteVan
{
    public class Client : IDisposable
    {
        /// <summary>
        /// Set by Receivefile when a result cannot be saved; the next SendNextFile call then sends
        /// the stop marker and disposes the client instead of asking for another step.
        /// </summary>
        public bool StopCal;
        private BinaryWriter m_writer;
        private BinaryReader m_reader;
        private NetworkStream m_network;
        private MainWindow _form;
        private TcpClient m_tcpClient;
        /// <summary>
        /// Input files, relative to the project directory, that Start sends in this order when the
        /// server asks for inputs.
        /// </summary>
        private readonly string[] m_sendFileName = new string[] { "UNREADABLE_34", "UNREADABLE_58" };
        private IPEndPoint m_endPoint;
        private bool m_Info;
        /// <summary>
        /// The three addresses are chosen by GetEP; all of them use port 6667 until GetInfo may
        /// replace the port.
        /// </summary>
        internal static readonly IPAddress shanghaiIp = IPAddress.Parse("203.0.113.1");
        internal static readonly IPAddress virginiaIp = IPAddress.Parse("203.0.113.2");
        internal static readonly IPAddress LocalIp = IPAddress.Parse("203.0.113.3");
        /// <summary>
        /// The next step to request; it starts at 1 and goes up by one for each progress message
        /// that parses, so Step - 1 is the count of completed steps.
        /// </summary>
        private int m_step = 1;
        private string m_path;
        private string _token;
        private string m_projectname;
        private string m_version;

        private string[] SendFileName
        {
            get { return m_sendFileName; }
        }

        /// <summary>
        /// Connects only when GetInfo succeeds; otherwise m_Info stays false, no socket is opened,
        /// and Start and Dispose return early. The port read by GetInfo overwrites the default one
        /// from GetEP before Connect runs.
        /// </summary>
        public Client(ServerEnum server, MainWindow form)
        {
            _form = form;
            m_endPoint = GetEP(server);
            _form.AddMessage("UNREADABLE_78");
            m_Info = GetInfo();
            if (m_Info)
            {
                m_tcpClient = new TcpClient();
                m_tcpClient.Connect(m_endPoint.Address.ToString(), m_endPoint.Port);
                m_network = m_tcpClient.GetStream();
                m_writer = new BinaryWriter(m_network);
                m_reader = new BinaryReader(m_network);
                m_writer.Write("UNREADABLE_164");
                m_writer.Flush();
            }
        }

        /// <summary>
        /// Leaves _form null and m_Info false, so Dispose skips closing the socket. The token is
        /// read without the age check, and OpenRead throws if the token file is missing.
        /// </summary>
        public Client(ServerEnum server)
        {
            m_endPoint = GetEP(server);
            FileInfo tokenFile = new FileInfo(Path.Combine(Path.GetTempPath(), "UNREADABLE_180"));
            using (FileStream stream = tokenFile.OpenRead())
            {
                using (BinaryReader reader = new BinaryReader(stream))
                {
                    // The first string in the token file is skipped; the token is the second one.
                    reader.ReadString();
                    _token = reader.ReadString();
                }
            }
            m_tcpClient = new TcpClient();
            m_tcpClient.Connect(m_endPoint.Address.ToString(), m_endPoint.Port);
            m_network = m_tcpClient.GetStream();
            m_writer = new BinaryWriter(m_network);
            m_reader = new BinaryReader(m_network);
            m_writer.Write("UNREADABLE_164");
            m_writer.Flush();
        }

        /// <summary>
        /// ServerEnum.Virginia and ServerEnum.Local get their own addresses; any other value falls
        /// back to shanghaiIp.
        /// </summary>
        internal static IPEndPoint GetEP(ServerEnum server)
        {
            if (server == ServerEnum.Virginia)
            {
                return new IPEndPoint(virginiaIp, 6667);
            }
            if (server == ServerEnum.Local)
            {
                return new IPEndPoint(LocalIp, 6667);
            }
            return new IPEndPoint(shanghaiIp, 6667);
        }

        public void StopClient()
        {
            m_tcpClient.Close();
        }

        /// <summary>
        /// Frames a file as its name, an Int64 byte length and then the raw bytes, copied straight
        /// to the network stream and not through m_writer.
        /// </summary>
        private void SendFile(FileInfo sendFile)
        {
            using (FileStream fileStream = new FileStream(sendFile.FullName, FileMode.Open))
            {
                m_writer.Write(sendFile.Name);
                m_writer.Write(fileStream.Length);
                fileStream.CopyTo(m_network);
            }
            m_network.Flush();
        }

        private void Send(string content)
        {
            m_writer.Write(content);
            m_writer.Flush();
        }

        private void Send(long content)
        {
            m_writer.Write(content);
            m_writer.Flush();
        }

        /// <summary>
        /// Reads a frame of a name string, an Int64 count and that many chars, and writes the chars
        /// as text under dirpath. The content is read before the path check so the stream stays
        /// aligned with the next command even when the file is rejected.
        /// </summary>
        private string Receivefile(string dirpath)
        {
            Directory.CreateDirectory(dirpath);
            string fileName = m_reader.ReadString();
            char[] content = new char[m_reader.ReadInt64()];
            m_reader.Read(content, 0, content.Length);
            try
            {
                // A trailing separator is added so a sibling folder whose name only begins the
                // same way does not pass the prefix test. For example, with dirpath C:\r, the name
                // ..\a.txt resolves to C:\a.txt, which does not begin with C:\r\, so it throws and
                // is caught below.
                string baseDir = Path.GetFullPath(dirpath);
                if (!baseDir.EndsWith(Path.DirectorySeparatorChar.ToString()))
                {
                    baseDir += Path.DirectorySeparatorChar;
                }
                string filePath = Path.GetFullPath(Path.Combine(dirpath, fileName));
                if (!filePath.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase))
                {
                    throw new UnauthorizedAccessException(fileName);
                }
                File.WriteAllText(filePath, new string(content));
            }
            catch (Exception)
            {
                _form.AddMessage("UNREADABLE_204");
                _form.AddMessage("UNREADABLE_302" + fileName + "UNREADABLE_316");
                _form.AddMessage("UNREADABLE_360");
                // Any failure, including a rejected path or an I/O error, marks the connection
                // down and sets StopCal. The file name is still returned.
                _form.ConnectionStatus = false;
                StopCal = true;
            }
            return fileName;
        }

        public int Step
        {
            get { return m_step; }
            private set { m_step = value; }
        }

        /// <summary>
        /// Returns false after sending the stop marker, waiting one second and disposing. Start
        /// returns at once on false, so its closing messages are not shown on that path.
        /// </summary>
        public bool SendNextFile(int count)
        {
            if (!StopCal)
            {
                m_writer.Write("UNREADABLE_418");
                m_writer.Write(count);
                m_writer.Flush();
            }
            else
            {
                Send("UNREADABLE_428");
                Thread.Sleep(1000);
                Dispose();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns false, with a message, if the token file is missing, is more than one day old by
        /// last write time, or either memory-mapped file cannot be opened. On success, _token,
        /// m_path, m_projectname and m_endPoint.Port are set.
        /// </summary>
        private bool GetInfo()
        {
            FileInfo tokenFile = new FileInfo(Path.Combine(Path.GetTempPath(), "UNREADABLE_180"));
            TimeSpan age = DateTime.Now - tokenFile.LastWriteTime;
            if (!tokenFile.Exists)
            {
                _form.AddMessage("UNREADABLE_204");
                _form.AddMessage("UNREADABLE_518");
                return false;
            }
            if (age > TimeSpan.FromDays(1d))
            {
                _form.AddMessage("UNREADABLE_204");
                _form.AddMessage("UNREADABLE_442");
                return false;
            }
            using (FileStream stream = tokenFile.OpenRead())
            {
                using (BinaryReader reader = new BinaryReader(stream))
                {
                    reader.ReadString();
                    _token = reader.ReadString();
                }
            }
            try
            {
                MemoryMappedFile projectMap = MemoryMappedFile.OpenExisting(Path.Combine(new string[] { "UNREADABLE_550" }));
                MemoryMappedFile portMap = MemoryMappedFile.OpenExisting(Path.Combine(new string[] { "UNREADABLE_580" }));
                using (BinaryReader reader = new BinaryReader(projectMap.CreateViewStream()))
                {
                    // The project map holds two strings in order: the project directory, then the
                    // project name.
                    m_path = reader.ReadString();
                    _form.AddMessage("UNREADABLE_592" + m_path);
                    m_projectname = reader.ReadString();
                    _form.AddMessage("UNREADABLE_618" + m_projectname);
                }
                using (BinaryReader reader = new BinaryReader(portMap.CreateViewStream()))
                {
                    // The port map holds one Int32; it replaces the fixed port chosen by GetEP.
                    m_endPoint.Port = reader.ReadInt32();
                    _form.AddMessage("UNREADABLE_650" + m_endPoint.Port);
                }
            }
            catch (FileNotFoundException)
            {
                _form.AddMessage("UNREADABLE_204");
                MessageBox.Show("UNREADABLE_666", "UNREADABLE_742", MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK, MessageBoxOptions.ServiceNotification);
                _form.AddMessage("UNREADABLE_666");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Expects the server's first message to match a fixed marker, then sends a request and the
        /// token. The reply is an Int32 length and that many bytes; a length of zero returns null,
        /// as does a wrong first message.
        /// </summary>
        public byte[] GetMeshAssembly()
        {
            if (m_reader.ReadString() != "UNREADABLE_758")
            {
                return null;
            }
            Send("UNREADABLE_780");
            m_writer.Write(_token);
            int length = m_reader.ReadInt32();
            if (length == 0)
            {
                return null;
            }
            return m_reader.ReadBytes(length);
        }

        public void Start()
        {
            if (!m_Info)
            {
                return;
            }
            m_version = AmebaVer;
            // Count() here is the LINQ character count, so this rejects empty values. The version
            // comes from this assembly's version number.
            if (m_path.Count() == 0 || _token.Count() == 0 || m_projectname.Count() == 0 || m_version.Count() == 0)
            {
                _form.AddMessage("UNREADABLE_204");
                _form.AddMessage("UNREADABLE_796");
                return;
            }
            // A 4-byte named shared map that holds the latest step index. It is zeroed here and
            // then written only when the form's AutoStep is on.
            MemoryMappedFile stepMap = MemoryMappedFile.CreateOrOpen("UNREADABLE_868", 4L);
            using (BinaryWriter writer = new BinaryWriter(stepMap.CreateViewStream()))
            {
                writer.Write(0);
            }
            // Old results are deleted so that the files Receivefile writes come only from this
            // run.
            string resultDir = Path.Combine(m_path, "UNREADABLE_890", m_projectname, "UNREADABLE_908");
            if (Directory.Exists(resultDir))
            {
                Directory.Delete(resultDir, true);
            }
            // Counts wait commands. On the seventh one (waitCount 6) the stop button is enabled.
            // Each wait sleeps one second and asks again for the same Step.
            int waitCount = 0;
            while (true)
            {
                string command = m_reader.ReadString();
                if (command == "UNREADABLE_758")
                {
                    int dim, cellCount;
                    // Dimension and cell count come from the project's mesh XML and are sent with
                    // the token, project name and version.
                    GetMeshInfo(Path.Combine(m_path, "UNREADABLE_890", m_projectname, "UNREADABLE_58"), out dim, out cellCount);
                    m_writer.Write("UNREADABLE_920");
                    m_writer.Write(_token);
                    m_writer.Write(dim);
                    m_writer.Write(cellCount);
                    m_writer.Write(m_projectname);
                    m_writer.Write(m_version);
                    m_writer.Flush();
                    Send("UNREADABLE_934");
                }
                else if (command == "UNREADABLE_962")
                {
                    _form.AddMessage("UNREADABLE_984");
                    foreach (string name in SendFileName)
                    {
                        FileInfo file = new FileInfo(Path.Combine(m_path, "UNREADABLE_890", m_projectname, name));
                        if (!file.Exists)
                        {
                            _form.AddMessage(file.Name + "UNREADABLE_1060");
                            // Stops the whole session, without the end-of-loop messages, if any
                            // listed input file is absent. Files sent earlier in the loop are not
                            // resent.
                            return;
                        }
                        SendFile(file);
                    }
                    Send("UNREADABLE_1092");
                    _form.AddMessage("UNREADABLE_1120");
                }
                else if (command == "UNREADABLE_1188")
                {
                    _form.ChangeStartButtonCount(waitCount);
                    if (waitCount == 6)
                    {
                        _form.StopEnabled(true);
                        _form.AddMessage("UNREADABLE_1196");
                        _form.AddMessage("UNREADABLE_1272");
                    }
                    waitCount++;
                    Thread.Sleep(1000);
                    if (!SendNextFile(Step))
                    {
                        return;
                    }
                }
                else if (command == "UNREADABLE_1320")
                {
                    _form.AddMessage("UNREADABLE_1342");
                    if (!SendNextFile(Step))
                    {
                        return;
                    }
                }
                else if (command == "UNREADABLE_1408")
                {
                    Receivefile(resultDir);
                }
                else if (command == "UNREADABLE_1428")
                {
                    string message = m_reader.ReadString();
                    if (message.Contains("UNREADABLE_1448"))
                    {
                        // Expects three comma-separated key=value parts: an int index, then two
                        // doubles. For example, "a=3,b=0.5,c=1.2" gives index 3, first 0.5 and
                        // second 1.2, and Addpoint gets (3, 1.2, 0.5). The single & runs all three
                        // parses. If any parse fails, Step stays the same and the same step is
                        // requested again.
                        string[] parts = message.Split(new char[] { ',' });
                        int index;
                        bool indexOk = int.TryParse(parts[0].Split(new char[] { '=' })[1], out index);
                        double first;
                        bool firstOk = double.TryParse(parts[1].Split(new char[] { '=' })[1], out first);
                        double second;
                        bool secondOk = double.TryParse(parts[2].Split(new char[] { '=' })[1], out second);
                        if (indexOk & firstOk & secondOk)
                        {
                            _form.AddMessage(string.Format("UNREADABLE_1472", index));
                            _form.Addpoint(index, second, first);
                            if (_form.AutoStep)
                            {
                                using (BinaryWriter writer = new BinaryWriter(stepMap.CreateViewStream()))
                                {
                                    writer.Write(index);
                                }
                            }
                            Step++;
                        }
                        if (!SendNextFile(Step))
                        {
                            return;
                        }
                    }
                    else
                    {
                        foreach (string line in message.Split(new char[] { '\n' }))
                        {
                            _form.AddMessage(line);
                        }
                    }
                    Console.WriteLine(message);
                }
                else if (command == "UNREADABLE_1504")
                {
                    _form.AddMessage("UNREADABLE_204");
                    string reply = m_reader.ReadString();
                    if (reply == "UNREADABLE_1520")
                    {
                        _form.AddMessage(reply);
                        // The dialog result is compared as its enum name string to choose which
                        // reply marker to send.
                        if (MessageBox.Show("UNREADABLE_1604", "UNREADABLE_1722", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.OK, MessageBoxOptions.ServiceNotification).ToString() == "UNREADABLE_1738")
                        {
                            Send("UNREADABLE_1748");
                            _form.AddMessage("UNREADABLE_1756");
                            _form.AddMessage("UNREADABLE_1834");
                        }
                        else
                        {
                            Send("UNREADABLE_1902");
                        }
                        Thread.Sleep(2000);
                        // Both error paths leave the loop, so Dispose and the closing messages
                        // below run.
                        break;
                    }
                    foreach (string line in reply.Split(new char[] { '\n' }))
                    {
                        _form.AddMessage(line);
                    }
                    break;
                }
                else if (command == "UNREADABLE_1910")
                {
                    _form.AddMessage("UNREADABLE_1928");
                    // Step starts at 1, so Step - 1 == 0 means no step was completed before the
                    // server ended the session.
                    if (Step - 1 == 0)
                    {
                        _form.AddMessage("UNREADABLE_2024");
                        _form.AddMessage("UNREADABLE_2066");
                    }
                    else
                    {
                        _form.AddMessage(string.Format("UNREADABLE_2158", Step - 1));
                    }
                    _form.AddMessage("UNREADABLE_360");
                    break;
                }
                else
                {
                    // Unknown commands are only logged to the console, and the loop waits for the
                    // next one.
                    Console.WriteLine(command);
                }
            }
            // Reached only by a break, after an error reply or an end command; early returns skip
            // this cleanup.
            Dispose();
            _form.AddMessage("UNREADABLE_1928");
            _form.AddMessage("UNREADABLE_360");
        }

        /// <summary>
        /// Marks the form disconnected when there is one. The stream and socket are closed only
        /// when GetInfo succeeded, since only then were they opened.
        /// </summary>
        public void Dispose()
        {
            if (_form != null)
            {
                _form.ConnectionStatus = false;
            }
            if (!m_Info)
            {
                return;
            }
            m_network.Dispose();
            m_tcpClient.Dispose();
        }

        private static string AmebaVer
        {
            get { return Assembly.GetExecutingAssembly().GetName().Version.ToString(); }
        }

        /// <summary>
        /// Takes dim from the attribute of the first element with a given name. Then, for dim 2 or
        /// dim 3, it counts later nodes with a dimension-specific name. Any other dim leaves
        /// cellCount at 0. int.Parse throws if the attribute is missing or not a number.
        /// </summary>
        internal static void GetMeshInfo(string xmlpath, out int dim, out int cellCount)
        {
            dim = 0;
            cellCount = 0;
            using (XmlReader reader = XmlReader.Create(xmlpath))
            {
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.Element && reader.Name == "UNREADABLE_2182")
                    {
                        dim = int.Parse(reader.GetAttribute("UNREADABLE_2194"));
                        break;
                    }
                }
                if (dim == 2)
                {
                    while (reader.Read())
                    {
                        // NodeType is not checked, so end tags match too. A self-closing cell
                        // element counts once, and one with a separate end tag counts twice.
                        if (reader.Name == "UNREADABLE_2204")
                        {
                            cellCount++;
                        }
                    }
                    return;
                }
                if (dim == 3)
                {
                    while (reader.Read())
                    {
                        if (reader.Name == "UNREADABLE_2224")
                        {
                            cellCount++;
                        }
                    }
                }
            }
        }
    }
}
