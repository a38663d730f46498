/*
 * Finds a Wi-Fi sensor on the local network and configures it over a small binary protocol. For
 * discovery, a MAC-address request is broadcast over UDP to the subnet's directed broadcast
 * address. A background thread collects the replies into paired MAC and IP arrays, which
 * ConfirmConnection searches for the target. Every request uses one frame: a header byte, a 16-bit
 * big-endian payload length, the payload with the command byte first, and a checksum of the
 * payload; SetPayloadToCommand builds it for each command builder. CommTcp sends one frame to the
 * sensor's TCP port, reads until a reply ending in a line feed, and passes it to TCPResponse,
 * which stores scan results in ssidList or the firmware text in version. A UDP session must run
 * UdpInit, UdpStart_receive, the sends, UdpStop_receive and UdpEnd in that order, while
 * InitializeAirmil2wSensor sends its fixed setup sequence through CommTcp with retries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using System.IO;
using System.Text;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;


using static WiFiCO2Sensor.DataClass;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;

namespace WiFiCO2Sensor {
    // This class provides methods for the AIRMIL2W(Wi-Fi version) and EV-S.
    // 以下のメソッドがあります。
    //    UdpInit              - Initialize to send a UDP packet to the sensor.
    //    UdpSend              - Send a UDP packet to the sensor.
    //    UdpReceive           - Receives a UDP packet from a sensor.
    //    UdpStart_receive     - Start receiving UDP packets from a sensor.
    //    UdpStop_receive      - Stop receiving UDP packets from a sensor.
    //    UdpEnd               - Free resources for sending or receiving UDP packets on the machine.
    //    EndTcp               - Exit TCP connection.
    //    CommTcpSetSsid       - Open a TCP connection to the sensor and do not wait for a response from the sensor after sending.
    //    CommTcp              - Open a TCP connection to the sensor, send it, and wait for a response.
    //    TCPResponse          - Event handler when data is received from the sensor.
    //    CreatePayload        - Create a one-command payload.
    //    GetSendDataFromPayload - Restore the payload field to the Packet field.
    //    GetMacAddressCmd     - Command to acquire MAC address uniquely assigned to the device.
    //    SetSsidCmd           - Command to configure wireless LAN.
    //    StartMeasurement     - Logging command.
    //    IotCmd               - Command to configure AWS IoT.
    //    PubTopicCmd          - Command to configure publish topic.
    //    SubTopicCmd          - Command to configure subscribe topic.
    //    TimeUrlSetCmd        - Command to configure NTP server.
    //    CreateSetCertCmd     - Command to configure certificate.
    //    SetPayloadToCommand  - Set payload to command field.
    //    ConfirmConnection    - Confirm connection by sending find command to the specified MAC-ADDRESS.
    //    InitializeAirmil2wSensor - Initialize Wi-Fi type sensor.

    public class WFEVS {

        // TLS Communication must use RootCA Certificate for Amazon Trust Services.
        // Specify RootCA Certificates Digital Signature Algorithm：2048bit RSA
        // Common Name                : Amazon Root CA 1
        // Certificate Serial Number  : 066c9fcf99bf8c0a39e2f0788a43e696365bca
        // Hash Algorithm             : sha256WithRSAEncryption
        // Signature Algorithm        : sha256RSA
        // Expiration                 : Monday, January 17, 2038 4:00:00 PM
        public const string TLS_STRING_ATS =
              "MIIDQTCCAimgAwIBAgITBmyfz5m/jAo54vB4ikPmljZbyjANBgkqhkiG9w0BAQsF" +
              "ADA5MQswCQYDVQQGEwJVUzEPMA0GA1UEChMGQW1hem9uMRkwFwYDVQQDExBBbWF6" +
              "b24gUm9vdCBDQSAxMB4XDTE1MDUyNjAwMDAwMFoXDTM4MDExNzAwMDAwMFowOTEL" +
              "MAkGA1UEBhMCVVMxDzANBgNVBAoTBkFtYXpvbjEZMBcGA1UEAxMQQW1hem9uIFJv" +
              "b3QgQ0EgMTCCASIwDQYJKoZIhvcNAQEBBQADggEPADCCAQoCggEBALJ4gHHKeNXj" +
              "ca9HgFB0fW7Y14h29Jlo91ghYPl0hAEvrAIthtOgQ3pOsqTQNroBvo3bSMgHFzZM" +
              "9O6II8c+6zf1tRn4SWiw3te5djgdYZ6k/oI2peVKVuRF4fn9tBb6dNqcmzU5L/qw" +
              "IFAGbHrQgLKm+a/sRxmPUDgH3KKHOVj4utWp+UhnMJbulHheb4mjUcAwhmahRWa6" +
              "VOujw5H5SNz/0egwLX0tdHA114gk957EWW67c4cX8jJGKLhD+rcdqsq08p8kDi1L" +
              "93FcXmn/6pUCyziKrlA4b9v7LWIbxcceVOF34GfID5yHI9Y/QCB/IIDEgEw+OyQm" +
              "jgSubJrIqg0CAwEAAaNCMEAwDwYDVR0TAQH/BAUwAwEB/zAOBgNVHQ8BAf8EBAMC" +
              "AYYwHQYDVR0OBBYEFIQYzIU07LwMlJQuCFmcx7IQTgoIMA0GCSqGSIb3DQEBCwUA" +
              "A4IBAQCY8jdaQZChGsV2USggNiMOruYou6r4lK5IpDB/G/wkjUu0yKGX9rbxenDI" +
              "U5PMCCjjmCXPI6T53iHTfIUJrU6adTrCC2qJeHZERxhlbI1Bjjt/msv0tadQ1wUs" +
              "N+gDS63pYaACbvXy8MWy7Vu33PqUXHeeE6V/Uq2V8viTO96LXFvKWlJbYK8U90vv" +
              "o/ufQJVtMVT8QtPHRh8jrdkPSHCa2XV4cdFyQzR1bldZwgJcJmApzyMZFo6IQ6XU" +
              "5MsI+yMRQ+hDKXJioaldXgjUkK642M4UwtBV8ob2xJNDd2ZhwLnoQdeXeGADbkpy" +
              "rqXRfboQnoZsG4q5WTP468SQvvG5";

        /// <summary>
        /// Comma-separated server list, sent unchanged as the body of the time-server command in
        /// the setup sequence.
        /// </summary>
        public const string INTERNET_TIME_URL = "ntp.jst.mfeed.ad.jp,time.google.com,jp.pool.ntp.org";
        /// <summary>
        /// Joined with the sensor's MAC address, separated by a comma, to form the body of the IoT
        /// command during setup.
        /// </summary>
        public const string IOT_ENDPOINT = "YOUR_IOT_ENDPOINT_PREFIX-ats.iot.ap-northeast-1.amazonaws.com";

        /// <summary>
        /// Only ConfirmConnection sets this, and only when the target MAC is found; otherwise it
        /// keeps its previous value, which starts as null.
        /// </summary>
        public IPAddress foundSensorIpAddress;      // Unicast destination IP address found
        public enum CONNECTION_MODE
        {
            CONNECT_BY_AP_MODE = 0,
            CONNECT_BY_WPS_MODE,
            CONNECT_BY_UNKNOWN
        }
        /// <summary>
        /// Starts as the unknown mode; this class never assigns it.
        /// </summary>
        public CONNECTION_MODE cMode = CONNECTION_MODE.CONNECT_BY_UNKNOWN;
        /// <summary>
        /// Holds the firmware text decoded from a firmware-version reply in TCPResponse, and stays
        /// empty until such a reply arrives.
        /// </summary>
        public string version = "";
        /// <summary>
        /// ConfirmConnection broadcasts at most this many requests and waits 3 seconds after each,
        /// so discovery gives up after about 24 seconds of rounds plus 8 seconds of fixed delays.
        /// </summary>
        private const int MAX_DETECT_SENSOR_RETRY_COUNT = 8;       // Number of retries to find sensor
        /// <summary>
        /// InitializeAirmil2wSensor tries each command at most this many times before it abandons
        /// the whole sequence.
        /// </summary>
        private const int MAX_TCP_RETRY_COUNT = 5;         // Number of retries for TCP communication

        // UDP PORT
        private const int PORT_UDP_SEND = 50201;             // UDP port: 50201
        /// <summary>
        /// Requests leave from local port 50201 and go to port 50201 on the broadcast address,
        /// while replies are read on this port, so the two clients never share a socket.
        /// </summary>
        private const int PORT_UDP_RECEIVE = 50202;     // UDP port: 50202

        public const string SSID_PREFIX = "WFCO2_";            // SSID prefix

        /// <summary>
        /// Serves as both the UDP receive timeout and the TCP write timeout, which is 15 seconds.
        /// </summary>
        public const int TIME_OUT_MSEC = 15000;                // Timeout duration in milliseconds

        // CMD
        private const int CMD_HEADER_NORMAL = 0xAA;            // 0xAA
        /// <summary>
        /// Command codes go in the first payload byte of a frame, and TCPResponse switches on the
        /// same byte in replies.
        /// </summary>
        private const int CMD_SET_INTERNET_TIME = 0x1A;
        public const byte CMD_GET_MAC_ADDRESS_WIFI_INFORMATION = 0x1E;
        public const int CMD_SET_CERTIFICATE = 0x30;
        private const int CMD_SET_IOT = 0x31;
        private const int CMD_SET_SUBSCRIBE = 0x32;
        private const int CMD_SET_PUBLISH = 0x33;
        public const int CMD_GET_WIFI_SCAN_RESULT = 0xC0;
        public const int CMD_SET_CLIENT = 0xC1;
        public const int CMD_GET_FW_VERSION = 0xC4;
        private const int CMD_WIFI_FIRM_UP = 0xC5;
        private const int CMD_SET_NAME = 0xC7;
        public const int CMD_START_CONTINUOUS_MEASUREMENT = 0x46;
        private const int CMD_GET_MEASUREMENT_SETTING = 0x48;
        public const int CMD_FACTORY_RESET = 0xA5;

        // Request types for CreatePayload
        public enum Type {
            /// <summary>
            /// Has the same value as the scan-result command code, so passing
            /// (int)Type.ReqSsidUpdate to CreatePayload yields the scan request byte.
            /// </summary>
            ReqSsidUpdate = CMD_GET_WIFI_SCAN_RESULT,   // Get the sensor's access-point list
        }

        // Sending and receiving UDP packets
        public string[] ssidList;                           // List of wireless SSIDs acquired in AP mode
        UdpClient udpForSend;                               // UDP client for sending
        UdpClient udpForReceive;                            // UDP client for receiving
        /// <summary>
        /// Every received datagram replaces it, whatever its command, so it only ever holds the
        /// latest one.
        /// </summary>
        public byte[] rcvMsg;                               // UDP receive message
        /// <summary>
        /// Paired index by index with sensorIpAddressArray: entry i of both comes from the same
        /// reply. Both start with one placeholder entry, which the first reply overwrites instead
        /// of appending.
        /// </summary>
        public string[] macAddressArray = new string[1];    // Acquired MAC address list
        public IPAddress[] sensorIpAddressArray = new IPAddress[1]; // Acquired sensor's IP address list
        /// <summary>
        /// UdpInit creates it and UdpStart_receive starts it. A Thread object can only be started
        /// once, so each discovery session needs a fresh UdpInit.
        /// </summary>
        Thread rcvThread;                                   // Receive thread

        public bool UdpInit() {
            try {
                // Resetting each list to a single placeholder lets the receive loop recognise an
                // empty list and overwrite slot 0, so the lists hold only replies from this
                // session.
                macAddressArray[0] = "";
                sensorIpAddressArray[0] = IPAddress.Parse("0.0.0.0");

                // The sender is bound to the same port number it broadcasts to. If that port is
                // already bound, creation throws, the catch runs and the method returns false.
                udpForSend = new UdpClient(
                     PORT_UDP_SEND);
                udpForSend.EnableBroadcast = true; // Broadcast sending is permitted

                udpForReceive = new UdpClient(
                     PORT_UDP_RECEIVE);      // Generating a UDP client object for receive processing

                // With no reply, a blocking Receive fails with a timeout every 15 seconds, and
                // UdpReceive treats that as a reason to keep waiting.
                udpForReceive.Client.ReceiveTimeout = TIME_OUT_MSEC;

                // The thread is only created here; UdpStart_receive starts it.
                rcvThread = new Thread(UdpReceive);                     // Receive thread

                return true;
            }
            catch {
                // When the failure came from creating the receive client, that client does not
                // exist, so only the sender is closed here.
                udpForSend?.Close();
                return false;
            }
        }

        public void UdpSend(byte[] sendBytes) {
            try {
                // The destination is recomputed from the current adapter settings on every send,
                // so a network change between sends is picked up. Any failure is swallowed and
                // nothing is reported to the caller, including when UdpInit never created the send
                // client.
                IPEndPoint endPoint = new IPEndPoint(getDirectedBroadcastAddress(), PORT_UDP_SEND);

                udpForSend.Send(sendBytes, sendBytes.Length, endPoint);  //Broadcast sending

            }
            catch (Exception) {
            }
        }

        /// <summary>
        /// Takes the first adapter that is Wi-Fi, Ethernet or has "wlan" in its name and has a
        /// DNS-eligible IPv4 address. Within that adapter the last such address wins, because the
        /// inner loop does not stop. With no match the result is 0.0.0.0.
        /// </summary>
        private IPAddress getDirectedBroadcastAddress() {

            NetworkInterface[] adapters = NetworkInterface.GetAllNetworkInterfaces();
            IPAddress localIpAddress = IPAddress.Parse("0.0.0.0");
            IPAddress currentSubnetMask = IPAddress.Parse("0.0.0.0");
            IPAddress directedBroadcastAddress = IPAddress.Parse("0.0.0.0");
            bool bFind = false;
            foreach (NetworkInterface adapter in adapters) {
                if (adapter.NetworkInterfaceType == NetworkInterfaceType.Wireless80211
                    || adapter.NetworkInterfaceType == NetworkInterfaceType.Ethernet
                    || adapter.Name.Contains("wlan")) {
                    foreach (UnicastIPAddressInformation ip in adapter.GetIPProperties().UnicastAddresses) {
                        if (ip.Address.AddressFamily == AddressFamily.InterNetwork
                            && ip.IsDnsEligible) {
                            // Hold the IP address (local), and the subnet mask.
                            localIpAddress = ip.Address;
                            currentSubnetMask = ip.IPv4Mask;
                            // Calculate the direct broadcast address using the subnet mask.
                            directedBroadcastAddress = calcDirectedBroadcastAddress(localIpAddress, currentSubnetMask);
                            bFind = true;
                        }
                    }
                    // Stopping at the first qualifying adapter keeps a later adapter from
                    // overriding the chosen network.
                    if (bFind) {
                        break;
                    }
                }
            }
            return directedBroadcastAddress;
        }

        private IPAddress calcDirectedBroadcastAddress(IPAddress currentIpAddress, IPAddress currentSubnetMask) {
            IPAddress directedBroadcastAddress = IPAddress.Parse("0.0.0.0");
            byte[] broadcastAddress = new byte[4];
            string[] currentIpAddressArray = currentIpAddress.ToString().Split('.');
            // An IPv4 address always splits into four parts; anything else falls back to 0.0.0.0.
            if (currentIpAddressArray != null && currentIpAddressArray.Length == 4) {
                string[] currentSubnetMaskArray = currentSubnetMask.ToString().Split('.');
                for (int j = 0; j < 4; j++) {
                    // The ~ operator promotes to int, so the cast back to byte keeps only the low
                    // eight bits: ~255 becomes 0 and ~0 becomes 255.
                    broadcastAddress[j] = (byte)(byte.Parse(currentIpAddressArray[j]) | ~byte.Parse(currentSubnetMaskArray[j]));
                }
                directedBroadcastAddress
                    = IPAddress.Parse(broadcastAddress[0].ToString() + "." + broadcastAddress[1].ToString() + "." + broadcastAddress[2].ToString() + "." + broadcastAddress[3].ToString());
            }

            return directedBroadcastAddress;
        }

        /// <summary>
        /// Runs on the receive thread until the socket is closed. Each datagram is published to
        /// rcvMsg, and MAC-address replies also append the sender's IP and the decoded MAC to the
        /// paired lists.
        /// </summary>
        public void UdpReceive() {
            //iPEndPoint object will allow us to read datagrams sent from any source.
            IPEndPoint ipEndPoint = null;
            // A timeout only restarts the wait. Any other exception ends the loop and the thread,
            // such as the one raised when UdpStop_receive closes the socket.
            while (true) {
                try {
                    //Blocks until a message returns on this socket from a remote host.
                    byte[] receivedBytes = udpForReceive.Receive(ref ipEndPoint);
                    // Local.
                    Interlocked.Exchange(ref rcvMsg, receivedBytes);
                    IPAddress[] sensorIpAddresses = sensorIpAddressArray;
                    // A MAC reply carries the header, two length bytes and the command byte at
                    // index 3, with the six MAC bytes at indexes 5 to 10, hence the minimum of 11
                    // bytes.
                    if (receivedBytes != null && receivedBytes.Length >= 11 && receivedBytes[3].Equals(CMD_GET_MAC_ADDRESS_WIFI_INFORMATION)) {
                        if (sensorIpAddresses.Length == 1 && sensorIpAddresses[0].Equals(IPAddress.Parse("0.0.0.0"))) {
                            Interlocked.Exchange(ref sensorIpAddressArray[0], ipEndPoint.Address);
                        }
                        else {
                            // Array.Resize builds a new array and reassigns the field, so code
                            // holding the old reference does not see the new entry. A sensor that
                            // answers several broadcasts is added once per answer.
                            Array.Resize(ref sensorIpAddressArray, sensorIpAddressArray.Length + 1);
                            Interlocked.Exchange(ref sensorIpAddressArray[sensorIpAddressArray.Length - 1], ipEndPoint.Address);
                        }
                        // The MAC list mirrors the IP list, so both stay the same length and the
                        // index found for a MAC also selects its IP.
                        if (macAddressArray.Length == 1 && macAddressArray[0].Length == 0) {
                            Interlocked.Exchange(ref macAddressArray[0], ConvertMacAddress(receivedBytes));
                        }
                        else {
                            Array.Resize(ref macAddressArray, macAddressArray.Length + 1);
                            Interlocked.Exchange(ref macAddressArray[macAddressArray.Length - 1], ConvertMacAddress(receivedBytes));
                        }
                    }
                }
                catch (SocketException e) when (e.SocketErrorCode == SocketError.TimedOut) {
                    // Keep waiting for replies after a receive timeout; closing the socket ends the thread.
                    continue;
                }
                catch (Exception e) {
                    // The message is captured but not passed on, and the loop exits.
                    string msg = e.Message;
                    break;
                }

            }
        }

        // This process is included only in this UdpReceive method.
        private string ConvertMacAddress(byte[] rcvBytes) {
            // Reads the six bytes starting at index 5 and renders each as two lowercase hex digits
            // with no separator, so 00 1A 2B 3C 4D 5E becomes "001a2b3c4d5e"; ConfirmConnection
            // compares against this form. Each byte is also written to the console.
            string result = "";
            byte[] macAddress = new byte[6];
            // Trim CMD of 4 BYTE
            Array.Copy(rcvBytes, 5, macAddress, 0, macAddress.Length);

            // Convert byte array to hexadecimal string.
            for (int j = 0; j < macAddress.Length; j++) {
                Console.Write("ConvertMacAddress={0}", macAddress[j].ToString("x2"));
                result += macAddress[j].ToString("x2");
            }

            return result;
        }

        /// <summary>
        /// Start throws if called twice or before UdpInit. The exception is swallowed, so the
        /// caller gets no signal.
        /// </summary>
        public void UdpStart_receive() {
            try {
                rcvThread.Start();
            }
            catch (Exception e) {
            }
        }

        public void UdpStop_receive() {
            try {
                udpForReceive.Close(); // A blocked Receive does not wake on Interrupt; closing the socket ends it.
                // Interrupt only affects a thread blocked in a sleep, wait or join; the socket
                // close above is what ends a pending Receive.
                rcvThread.Interrupt();
            }
            catch (Exception e) {
            }
        }

        /// <summary>
        /// Releases both sockets and aborts the receive thread. All exceptions are ignored, so
        /// ConfirmConnection can call it after UdpStop_receive has already closed the receive
        /// client.
        /// </summary>
        public void UdpEnd() {
            try {
                udpForReceive.Close();
                udpForSend.Close();
                rcvThread.Abort();
            }
            catch (Exception e) {
            }
        }

        /// <summary>
        /// The sensor's TCP port, used by both CommTcpSetSsid and CommTcp; each call opens its own
        /// connection for one command.
        /// </summary>
        private const int PORT_TCP_SEND = 60201; // TCP port: 60201
        /// <summary>
        /// Each TCP call on this instance reassigns these fields instead of using locals.
        /// </summary>
        NetworkStream tcpStream;
        StreamReader reader;
        StreamWriter writer;
        TcpClient tcpForSend;
        MemoryStream ms;



        // Close TCP connection
        public void EndTcp() {
            // Closes only the stream; the TcpClient field is left as it is.
            if (tcpStream != null) {
                tcpStream.Close();
            }
        }

        // Open a TCP connection to the sensor and send it.
        public async Task<bool> CommTcpSetSsid(IPAddress sensorIpAddress, byte[] sendDataBytes) {
            // The TcpClient constructor blocks until the connection succeeds or fails. The method
            // then writes the whole frame and closes at once without reading any reply. True means
            // the bytes were handed to the stream; any failure, including a refused connection,
            // returns false after closing whatever was opened.
            try {
                string ipAddress = sensorIpAddress.ToString();
                tcpForSend = new TcpClient(
                     ipAddress, PORT_TCP_SEND);      // Generating a TCP client object for receive processing

                //Specify an existing stream.
                tcpStream = tcpForSend.GetStream();

                if (tcpStream == null) {
                    throw new Exception("getStream error!");
                }

                tcpStream.WriteTimeout = WFEVS.TIME_OUT_MSEC; // Send timeout

                writer = new StreamWriter(tcpStream);
                await tcpStream.WriteAsync(sendDataBytes, 0, sendDataBytes.Length);       // Send setting information of Wi-Fi.

                tcpStream.Close();
                tcpForSend.Close();

                return true;
            }
            catch (Exception e) {
                tcpStream?.Close();
                tcpForSend?.Close();
                return false;
            }

        }

        // Open TCP connection to sensor, send and receive response
        public async Task<bool> CommTcp(IPAddress sensorIpAddress, byte[] sendDataBytes) {
            // Connects and sends like CommTcpSetSsid, then collects the reply into a MemoryStream
            // and closes the connection before TCPResponse parses it. Returns true whenever the
            // exchange completes, whether or not TCPResponse recognised the reply; exceptions
            // return false.
            try {
                string ipAddress = sensorIpAddress.ToString();
                tcpForSend = new TcpClient(
                     ipAddress, PORT_TCP_SEND);      // Generating a TCP client object for receive processing

                //Specify an existing stream.
                tcpStream = tcpForSend.GetStream();

                if (tcpStream == null) {
                    throw new Exception("getStream error!");
                }

                tcpStream.WriteTimeout = WFEVS.TIME_OUT_MSEC; // Send timeout

                reader = new StreamReader(tcpStream);
                writer = new StreamWriter(tcpStream);
                await tcpStream.WriteAsync(sendDataBytes, 0, sendDataBytes.Length);       // Send setting information of Wi-Fi.                

                // Receive response message
                ms = new MemoryStream();
                // Replies are gathered in 256-byte chunks, so a longer reply takes several reads.
                byte[] readDataBytes = new byte[256];
                int readBytesCount;

                // The loop ends when the sensor closes the connection, or when a read leaves
                // nothing pending and that read's last byte is a line feed (0x0A). If a chunk ends
                // in any other byte with nothing pending, ReadAsync waits for more data.
                while (true) {
                    readBytesCount = await tcpStream.ReadAsync(readDataBytes, 0, readDataBytes.Length); // Read up to the specified number
                    // Zero bytes means the remote side closed the connection; whatever was
                    // gathered so far is parsed.
                    if (readBytesCount == 0) {
                        break;
                    }
                    ms.Write(readDataBytes, 0, readBytesCount);

                    // Continue reading if pending data exists.
                    if (tcpStream.DataAvailable) { continue; }

                    // Continue reading if the data length is 0.
                    if (readDataBytes.Length == 0) { continue; }

                    // Continue reading if the last data are not the response data received at the end.
                    if (readDataBytes[readBytesCount - 1] != 0x0a) { continue; }
                    // For example, a 20-byte reply arriving in one segment is read as 20 bytes
                    // with nothing pending, and byte 19 is 0x0A, so the loop ends after one read.
                    break;
                }

                // The connection is closed before parsing, so TCPResponse works only on this copy.
                byte[] responseBytes = ms.ToArray();

                ms?.Close();
                tcpStream?.Close();
                tcpForSend?.Close();

                // Interpret response data
                TCPResponse(responseBytes);

                return true;
            }
            catch (Exception e) {
                ms?.Close();
                tcpStream?.Close();
                tcpForSend?.Close();

                return false;
            }
        }

        // Analyze the response data received from the sensor
        private void TCPResponse(byte[] data) {

            // Strips the framing by dropping the header and two length bytes at the front and the
            // final byte, then switches on the command byte. A 10-byte reply yields a 6-byte
            // payload copied from indexes 3 to 8. Replies shorter than 8 bytes, or with an unknown
            // command byte, leave ssidList and version unchanged.
            if (data == null || data.Length < 8) {
                return;
            }

            // The payload field with the packet field is trimmed and saved.
            byte[] payload = new byte[data.Length - 4];
            Array.Copy(data, 3, payload, 0, payload.Length);

            byte cmd = payload[0];

            switch (cmd) {
                // Search for SSID
                case WFEVS.CMD_GET_WIFI_SCAN_RESULT:
                    byte err = payload[1];
                    byte sizeHi = payload[2];
                    byte sizeLo = payload[3];
                    // The length is big-endian 16-bit, so bytes 0x01 and 0x02 give 258. If the
                    // length is larger than the bytes present after the 4-byte payload header,
                    // parsing stops.
                    int apDataSize = (sizeHi * 256) + sizeLo;
                    if (apDataSize > payload.Length - 4) {
                        break;
                    }
                    byte[] apList = new byte[apDataSize];
                    // A non-zero error byte leaves ssidList untouched.
                    if (err == 0) {
                        Array.Copy(payload, 4, apList, 0, apDataSize);
                        string resultData = Encoding.ASCII.GetString(apList);
                        string[] separators = { "\r\n", "\n", "\r" };
                        // Splitting on any line ending keeps empty entries, which GetArraySsid
                        // then discards.
                        string[] allSSIDArray = resultData.Split(separators, StringSplitOptions.None);
                        // Eliminate empty strings in array elements.
                        string[] completeSsidList = GetArraySsid(allSSIDArray);
                        // ssidList is replaced by a fresh array, so a scan with no usable entries
                        // leaves it empty rather than keeping older results.
                        ssidList = new string[completeSsidList.Length];
                        // Assemble the completed string in the array.
                        Array.Copy(completeSsidList, ssidList, completeSsidList.Length);
                    }
                    break;

                case WFEVS.CMD_GET_FW_VERSION:
                    byte response = payload[1];
                    byte hiVersionSize = payload[2];
                    byte loVersionSize = payload[3];
                    // Uses the same big-endian length rule as the scan reply; the version bytes
                    // are then decoded as ASCII into version.
                    int responseLen = hiVersionSize * 256 + loVersionSize;
                    if (responseLen > payload.Length - 4) {
                        break;
                    }
                    byte[] responseData = new byte[responseLen];
                    Array.Copy(payload, 4, responseData, 0, responseLen);
                    version = Encoding.ASCII.GetString(responseData);

                    break;

            }
        }

        /// <summary>
        /// Keeps the second comma-separated field of each line when it is non-empty, packing the
        /// kept values from the start. Each rejected line shrinks the array by one, so the final
        /// length equals the number kept. For example, lines "1,Home,x", "" and "2,,y" start a
        /// 3-slot array, keep "Home", shrink twice and return one entry.
        /// </summary>
        private string[] GetArraySsid(string[] arrayAp) {
            string[] completeSsidList = new String[arrayAp.Length];
            int ssidCount = 0;
            for (int i = 0; i < arrayAp.Length; i++) {
                string[] tmpArray = arrayAp[i].Split(',');
                if (tmpArray.Length > 1 && tmpArray[1].Length != 0) {
                    completeSsidList[ssidCount] = tmpArray[1];
                    ssidCount++;
                }
                else {
                    int currentlength = completeSsidList.Length;
                    // Resize keeps the leading elements. The slots still needed never exceed the
                    // current length, because each shrink matches one line that will not be
                    // stored.
                    Array.Resize(ref completeSsidList, currentlength - 1);
                }
            }
            return completeSsidList;
        }

        // Create command
        public byte[] CreatePayload(int command) {
            // For the five known codes, returns a one-byte payload holding just the command code.
            // Any other value falls to the default and returns two bytes: the MAC-request code as
            // a 16-bit value.
            byte[] sendMessage = new byte[1];
            switch (command) {
                case CMD_GET_MAC_ADDRESS_WIFI_INFORMATION:
                    // BitConverter.GetBytes follows machine byte order. On little-endian platforms
                    // index 0 is the low byte, so this yields the command code itself.
                    sendMessage[0] = BitConverter.GetBytes((short)CMD_GET_MAC_ADDRESS_WIFI_INFORMATION)[0];
                    break;
                case WFEVS.CMD_GET_WIFI_SCAN_RESULT:
                    sendMessage[0] = BitConverter.GetBytes(CMD_GET_WIFI_SCAN_RESULT)[0];
                    break;
                case WFEVS.CMD_GET_FW_VERSION:
                    sendMessage[0] = BitConverter.GetBytes(CMD_GET_FW_VERSION)[0];
                    break;
                case WFEVS.CMD_SET_CLIENT:
                    sendMessage[0] = BitConverter.GetBytes(CMD_SET_CLIENT)[0];
                    break;
                case WFEVS.CMD_FACTORY_RESET:
                    sendMessage[0] = BitConverter.GetBytes(CMD_FACTORY_RESET)[0];
                    break;
                default:
                    // The default yields two bytes, for example 0x1E then 0x00 on a little-endian
                    // machine, unlike the single byte of the other cases.
                    sendMessage = BitConverter.GetBytes((short)CMD_GET_MAC_ADDRESS_WIFI_INFORMATION);
                    break;
            }
            return sendMessage;
        }

        // Restore the payload field to the Packet field
        public static byte[] GetSendDataFromPayload(byte[] payloadData) {
            // Builds the same frame as SetPayloadToCommand: header, payload length high then low,
            // the payload, then a checksum of the payload alone. A one-byte payload gives a
            // five-byte packet with the checksum at index 4.
            int payloadLen = payloadData.Length;
            int packetLen = payloadLen + 4;
            byte[] packetData = new byte[payloadLen + 4];
            packetData[0] = BitConverter.GetBytes(CMD_HEADER_NORMAL)[0];
            // Only 16 bits of length fit in these two bytes, so a payload longer than 65535 bytes
            // gets a truncated length.
            byte PayloadHi = BitConverter.GetBytes((payloadLen >> 8) & 0xFF)[0];
            byte PayloadLo = BitConverter.GetBytes(payloadLen & 0xFF)[0];
            packetData[1] = PayloadHi;
            packetData[2] = PayloadLo;
            payloadData.CopyTo(packetData, 3);
            byte crc8Result = Uty.GetCrc8(payloadData);
            packetData[packetLen - 1] = crc8Result;

            return packetData;
        }

        // command to acquire MAC address uniquely assigned to the device
        public static byte[] GetMacAddressCmd() {

            // Produces the five-byte frame 0xAA, 0x00, 0x01, 0x1E plus the checksum byte;
            // ConfirmConnection broadcasts it.
            byte[] payload = { CMD_GET_MAC_ADDRESS_WIFI_INFORMATION };
            return SetPayloadToCommand(payload);
        }

        // Command to configure wireless LAN
        public static byte[] SetSsidCmd(string ssid, string password, byte type) {
            // The body is the ASCII text "ssid,password" behind a 4-byte payload header of
            // command, mode byte and 16-bit length. For "Home" and "pass1234" the body is 13
            // bytes, so the length bytes are 0x00 and 0x0D, the payload is 17 bytes and the frame
            // is 21. Encoding.ASCII turns characters outside ASCII into '?'.
            string ssidAndPassword = ssid + "," + password;
            byte[] ssidAndPasswordBytes = Encoding.ASCII.GetBytes(ssidAndPassword);
            int ssidAndPasswordLength = ssidAndPasswordBytes.Length;

            byte ssidAndPasswordLenghtHi = BitConverter.GetBytes((ssidAndPasswordLength >> 8) & 0xFF)[0];
            byte ssidAndPasswordLenghtLo = BitConverter.GetBytes(ssidAndPasswordLength & 0xFF)[0];
            byte[] payload = new byte[ssidAndPasswordLength + 4];
            payload[0] = CMD_SET_CLIENT; // CMD_SET_CLIENT: 
            payload[1] = type;       // AP(0x00) or Wi-FiRepeater Mode(0x01)
            payload[2] = ssidAndPasswordLenghtHi;
            payload[3] = ssidAndPasswordLenghtLo;
            Array.Copy(ssidAndPasswordBytes, 0, payload, 4, ssidAndPasswordLength);
            return SetPayloadToCommand(payload);
        }

        // Logging command
        public static byte[] StartMeasurement(int interval) {
            // 0x46: Start continuous measurement
            // If the "Continuous Measurement" function is "enabled", the environmental sensing function is invalid.
            byte[] payload = { CMD_START_CONTINUOUS_MEASUREMENT, 0x01, (byte)interval, 0x23 };
            // The interval is cast to a byte, so values above 255 wrap; the setup sequence passes
            // 5.
            return SetPayloadToCommand(payload);
        }

        // Command to configure AWS IoT
        public static byte[] IotCmd(string iotEndpoint, string macaddress, int interval) {
            // Uses the same layout as SetSsidCmd, with the interval byte in slot 1 and the body
            // "endpoint,mac".
            string ep_mac = iotEndpoint + "," + macaddress;
            byte[] ep_macBytes = Encoding.ASCII.GetBytes(ep_mac);
            int ep_macLength = ep_macBytes.Length;
            byte ep_macLenghtHi = BitConverter.GetBytes((ep_macLength >> 8) & 0xFF)[0];
            byte ep_macLenghtLo = BitConverter.GetBytes(ep_macLength & 0xFF)[0];
            byte[] payload = new byte[ep_macLength + 4];
            payload[0] = CMD_SET_IOT;
            payload[1] = (byte)interval; // Log acquisition interval
            payload[2] = ep_macLenghtHi;
            payload[3] = ep_macLenghtLo;
            Array.Copy(ep_macBytes, 0, payload, 4, ep_macLength);
            return SetPayloadToCommand(payload);
        }

        // Command to configure publish topic.
        public static byte[] PubTopicCmd(string sensorId, int qos) {
            // The body is the publish topic built from the sensor id, then a comma, then a JSON
            // object carrying the sensor id. The literal "%%" and "*" are sent exactly as written.
            string topicAndBody = "airmil2w/" + sensorId + "/%%" + ",{\"WFCO2ID\":\"" + sensorId + "\",\"response\":\"*\"}";
            byte[] topicAndBodyBytes = Encoding.ASCII.GetBytes(topicAndBody);

            byte topicAndBodyLenghtHi = BitConverter.GetBytes((topicAndBodyBytes.Length >> 8) & 0xFF)[0];
            byte topicAndBodyLenghtLo = BitConverter.GetBytes(topicAndBodyBytes.Length & 0xFF)[0];
            byte[] payload = new byte[topicAndBodyBytes.Length + 4];
            payload[0] = CMD_SET_PUBLISH; // CMD_SET_PUBLISH
            // QoS occupies the second payload byte, and values above 255 wrap in the cast.
            payload[1] = (byte)qos;
            payload[2] = topicAndBodyLenghtHi;
            payload[3] = topicAndBodyLenghtLo;
            Array.Copy(topicAndBodyBytes, 0, payload, 4, topicAndBodyBytes.Length);
            return SetPayloadToCommand(payload);
        }

        // Command to configure subscribe topic.
        public static byte[] SubTopicCmd(string userIdAsTopic, int qos) {
            // The body is the topic text alone, with no JSON part.
            byte[] topicAndBodyBytes = Encoding.ASCII.GetBytes(userIdAsTopic);
            byte topicAndBodyLenghtHi = BitConverter.GetBytes((topicAndBodyBytes.Length >> 8) & 0xFF)[0];
            byte topicAndBodyLenghtLo = BitConverter.GetBytes(topicAndBodyBytes.Length & 0xFF)[0];
            byte[] payload = new byte[topicAndBodyBytes.Length + 4];
            payload[0] = CMD_SET_SUBSCRIBE; // CMD_SET_SUBSCRIBE
            payload[1] = (byte)qos;
            payload[2] = topicAndBodyLenghtHi;
            payload[3] = topicAndBodyLenghtLo;
            Array.Copy(topicAndBodyBytes, 0, payload, 4, topicAndBodyBytes.Length);
            return SetPayloadToCommand(payload);
        }

        // Command to configure NTP server.
        public static byte[] TimeUrlSetCmd(string timeUrl, int timeout) {
            // The body is the server list text, and slot 1 carries the timeout as a byte (10 in
            // the setup sequence).
            byte[] urlBytes = Encoding.ASCII.GetBytes(timeUrl);
            byte urlLengthHi = BitConverter.GetBytes((urlBytes.Length >> 8) & 0xFF)[0];
            byte urlLengthLo = BitConverter.GetBytes(urlBytes.Length & 0xFF)[0];
            byte[] payload = new byte[urlBytes.Length + 4];
            payload[0] = CMD_SET_INTERNET_TIME;    // CMD_SET_INTERNET_TIME
            payload[1] = (byte)timeout;
            payload[2] = urlLengthHi;
            payload[3] = urlLengthLo;
            Array.Copy(urlBytes, 0, payload, 4, urlBytes.Length);
            return SetPayloadToCommand(payload);
        }

        // Command to configure certificate.
        public static byte[] CreateSetCertCmd(string certData, int type) {
            // certData must be Base64, since Convert.FromBase64String throws FormatException
            // otherwise and this method does not catch it. The decoded bytes, not the text, form
            // the body. The type byte tells the three certificate commands in setup apart (1, 2
            // and 3).
            byte[] convertedCertDataBytes = Convert.FromBase64String(certData);
            byte certDataLengthHi = BitConverter.GetBytes((convertedCertDataBytes.Length >> 8) & 0xFF)[0];
            byte certDataLengthLo = BitConverter.GetBytes(convertedCertDataBytes.Length & 0xFF)[0];
            byte[] payload = new byte[convertedCertDataBytes.Length + 4];
            payload[0] = CMD_SET_CERTIFICATE; // CMD_SET_CERTIFICATE
            payload[1] = (byte)type;
            payload[2] = certDataLengthHi;
            payload[3] = certDataLengthLo;
            Array.Copy(convertedCertDataBytes, 0, payload, 4, convertedCertDataBytes.Length);
            return SetPayloadToCommand(payload);
        }

        // Set payload to command field
        public static byte[] SetPayloadToCommand(byte[] payload) {
            // Frame layout: index 0 is the header, indexes 1 and 2 the payload length high then
            // low, then the payload, then a checksum byte from Uty.GetCrc8 over the payload only.
            // A payload of n bytes gives n + 4 bytes, with the checksum at index n + 3.
            int payloadDataSize = payload.Length;
            byte payloadDataSizeHi = BitConverter.GetBytes((payloadDataSize >> 8) & 0xFF)[0];
            byte payloadDataSizeLo = BitConverter.GetBytes(payloadDataSize & 0xFF)[0];
            byte[] command = new byte[payloadDataSize + 4];
            command[0] = CMD_HEADER_NORMAL;      // HEADER = 0xAA
            command[1] = payloadDataSizeHi;
            command[2] = payloadDataSizeLo;

            Array.Copy(payload, 0, command, 3, payloadDataSize);

            // Checksum calculation: Calculate only the payload field.
            byte crc8Result = Uty.GetCrc8(payload);
            command[payloadDataSize + 3] = crc8Result;
            return command;
        }
        /// <summary>
        /// Confirm connection by sending find command to the specified MAC address.
        /// </summary>
        /// <param name="targetMacAddress">Mac address as the search target</param>
        /// <returns>Result - true: found, false: not found.</returns>
        public async Task<bool> ConfirmConnection(string targetMacAddress) {
            // Runs a full discovery session: opens the UDP clients, starts the receive thread,
            // then broadcasts the MAC request up to eight times and checks the collected MACs 3
            // seconds after each broadcast. The target is lowercased before comparing, so it must
            // be twelve hex digits without separators to match.
            int loopCount = 0;
            bool bFound = false;
            // The fixed delays add up to 8 seconds before the first broadcast.
            await Task.Delay(2000);

            UdpInit();
            await Task.Delay(2000);

            // Send MAC address acquisition command.
            byte[] getMacAddressCmd = GetMacAddressCmd();

            // Start Thread
            UdpStart_receive();
            await Task.Delay(4000);

            int indexCount = 0;
            do {
                UdpSend(getMacAddressCmd);
                await Task.Delay(3000);
                if (macAddressArray != null) {
                    // indexCount stops at the matching position, which is also that sensor's
                    // position in sensorIpAddressArray because both lists grow together.
                    indexCount = 0;
                    foreach (string mac in macAddressArray) {
                        if (targetMacAddress.ToLower().Equals(mac)) {
                            bFound = true;
                            break;
                        }
                        indexCount++;
                    }
                }
                loopCount++;
            } while (loopCount < MAX_DETECT_SENSOR_RETRY_COUNT && bFound == false);
            // Stop Thread
            UdpStop_receive();
            // Releases both sockets once the receive thread has been stopped; a new session needs
            // UdpInit again.
            UdpEnd();

            // Pick up the matching sensor's IP address and keep it.
            if (macAddressArray != null && bFound) {
                foundSensorIpAddress = sensorIpAddressArray[indexCount];
                Interlocked.Exchange(ref foundSensorIpAddress, sensorIpAddressArray[indexCount]);
            }

            return bFound;
        }
        #region Public static method

        // Asynchronously initialize.
        // 1. Set NTP servers.
        // 2. Get and communicate certificate to sensor.
        // 3. Communicate subscribe topic and acquired MAC address to sensor.
        // 4. Communicate MAC address and IoT End point acquired from sensor to sensor.
        // 5. Start measurement
        public static async Task<bool> InitializeAirmil2wSensor(string macAddress
            , IPAddress sensroIpAddress
            , GetCertResponse certResponse) {

            // Create a sequence of commands to be sent to the sensor
            WFEVS wfevs = new WFEVS();
            // All frames are built first, then sent over TCP from a new instance in this fixed
            // order: time servers, root certificate, device certificate, private key, subscribe
            // topic, publish topic, IoT endpoint and start of measurement. A certificate or key
            // that is not Base64 throws here, before anything is sent.
            byte[] timeUrlSetCommand = WFEVS.TimeUrlSetCmd(INTERNET_TIME_URL, 10);
            byte[] atsCommand = WFEVS.CreateSetCertCmd(WFEVS.TLS_STRING_ATS, 1);
            byte[] deviceCertCommand = WFEVS.CreateSetCertCmd(certResponse.certificatePem, 2);
            byte[] privateKeyCommand = WFEVS.CreateSetCertCmd(certResponse.privateKey, 3);
            // User ID is the same as the sensor ID.
            string userIdAndSensorId = certResponse.sensorId;  
            // The same id serves as the subscribe topic and is also embedded in the publish topic.
            byte[] subTopicCommand = WFEVS.SubTopicCmd(userIdAndSensorId, 1);
            byte[] pubTopicCommand = WFEVS.PubTopicCmd(userIdAndSensorId, 1);
            byte[] iotCommand = WFEVS.IotCmd(WFEVS.IOT_ENDPOINT, macAddress, 1);
            byte[] startMeasurementCommand = WFEVS.StartMeasurement(5);                       // Standard MAXINTERVAL5

            byte[][] commandArray = new byte[][]{
                    timeUrlSetCommand,
                    atsCommand,
                    deviceCertCommand,
                    privateKeyCommand,
                    subTopicCommand,
                    pubTopicCommand,
                    iotCommand,
                    startMeasurementCommand
            };

            // Cycle to send command
            bool bRet = false;
            int loopCount = 0;
            // Each command gets up to five CommTcp attempts, with a 3-second pause after every
            // failure, including the last. The first command that fails all its attempts ends the
            // method with false, and the remaining commands are not sent.
            while (loopCount < commandArray.Length) {

                // Initialize the retry count for a command.
                int retryCount = 0;
                while (retryCount < MAX_TCP_RETRY_COUNT) {
                    bRet = await wfevs.CommTcp(sensroIpAddress, commandArray[loopCount]);

                    if (bRet == true) {
                        break;
                    }

                    // Wait 3 seconds before re-sending processing.
                    await Task.Delay(3000);
                    retryCount++;
                }

                // Exit with error if send fails.
                if (bRet == false) {
                    return bRet;
                }
                loopCount++;
            }

            // True only after all eight commands have succeeded in order.
            return bRet;

        }
        #endregion
    }
}
