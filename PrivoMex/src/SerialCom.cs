/*
 * Keeps one static link to a device and frames every message with a CRC-16. The link can be a USB
 * adapter driven through FTD2XX.dll, TCP as server or client, UDP, or a named serial port. Open
 * stores the chosen transport in the static Port field and builds the matching handle. Send,
 * Recive and Close then branch on that same field, so only one link exists at a time and Open must
 * be called first. Send appends the CRC before writing, and Recive checks it and reports the
 * payload length without it.
 */
using System;
using System.Data;
using System.Net;
using System.Net.Sockets;
using System.IO.Ports;
using System.Runtime.InteropServices;

namespace PrivoMex
{
    class SerialCom
    {
        /// <summary>
        /// Only 8 data bits, 2 stop bits and no parity are passed to FT_SetDataCharacteristics
        /// below.
        /// </summary>
        private const byte FT_BITS_8 = 8;
        private const byte FT_BITS_7 = 7;
        private const byte FT_BITS_6 = 6;
        private const byte FT_BITS_5 = 5;
        private const byte FT_STOP_BITS_1 = 0;
        private const byte FT_STOP_BITS_1_5 = 1;
        private const byte FT_STOP_BITS_2 = 2;
        private const byte FT_PARITY_NONE = 0;
        private const byte FT_PARITY_ODD = 1;
        private const byte FT_PARITY_EVEN = 2;
        private const byte FT_PARITY_MARK = 3;
        private const byte FT_PARITY_SPACE = 4;

        private enum FT_STATUS
        {
            FT_OK = 0,
            FT_INVALID_HANDLE,
            FT_DEVICE_NOT_FOUND,
            FT_DEVICE_NOT_OPENED,
            FT_IO_ERROR,
            FT_INSUFFICIENT_RESOURCES,
            FT_INVALID_PARAMETER,
            FT_INVALID_BAUD_RATE,
            FT_DEVICE_NOT_OPENED_FOR_ERASE,
            FT_DEVICE_NOT_OPENED_FOR_WRITE,
            FT_FAILED_TO_WRITE_DEVICE,
            FT_EEPROM_READ_FAILED,
            FT_EEPROM_WRITE_FAILED,
            FT_EEPROM_ERASE_FAILED,
            FT_EEPROM_NOT_PRESENT,
            FT_EEPROM_NOT_PROGRAMMED,
            FT_INVALID_ARGS,
            FT_OTHER_ERROR
        };
        /// <summary>
        /// Handle filled in by FT_Open and passed to every later USB call.
        /// </summary>
        static uint ftdidevice;

        [DllImport("FTD2XX.dll")]
        private static extern FT_STATUS FT_Open(UInt32 uiPort, ref UInt32 ftHandle);
        [DllImport("FTD2XX.dll")]
        private static extern FT_STATUS FT_Close(UInt32 ftHandle);
        [DllImport("FTD2XX.dll")]
        private static extern FT_STATUS FT_Read(uint ftHandle, Byte[] lpBuffer, uint dwBytesToRead, ref uint lpdwBytesReturned);
        [DllImport("FTD2XX.dll")]
        private static extern FT_STATUS FT_Write(uint ftHandle, Byte[] lpBuffer, uint dwBytesToRead, ref uint lpdwBytesWritten);
        [DllImport("FTD2XX.dll")]
        private static extern FT_STATUS FT_SetBaudRate(uint ftHandle, uint dwBaudRate);
        [DllImport("FTD2XX.dll")]
        private static extern FT_STATUS FT_SetDataCharacteristics(uint ftHandle, Byte uWordLength, Byte uStopBits, Byte uParity);
        [DllImport("FTD2XX.dll")]
        private static extern FT_STATUS FT_GetStatus(uint ftHandle, ref uint lpdwAmountInRxQueue, ref uint lpdwAmountInTxQueue, ref uint lpdwEventStatus);

        // 取得当前可用通信端口
        public static string[] GetAvailablePorts()
        {
            // These names are what Open accepts as a serial port, alongside the keywords USB, TCP
            // and UDP.
            return SerialPort.GetPortNames();
        }
		
		// 设置接收超时时间
		public static void SetDelay(int d)
		{
			// The value is in milliseconds. Recive compares it with Environment.TickCount
			// differences, and Open copies it into the TCP client and UDP timeouts, so call this
			// before Open.
			Delay = d;
		}

		// 通信端口定义		
        static SerialPort IOPort;
		/// <summary>
		/// Picks the transport in Open, Close, Recive and Send: "USB", "TCP", "UDP", or else it is
		/// treated as a serial port name.
		/// </summary>
		static string Port;		
		static int Delay;
		
        // 以太网通信定义
		static bool isServer;
        static string localAddr;
        static string remoteAddr;
        static int ipPort;
        
        // Socket
        static Socket socket;
        /// <summary>
        /// The listener is used only in TCP server mode, where socket holds the accepted
        /// connection; UDP mode reuses socket for its bound datagram socket.
        /// </summary>
        static TcpListener myList;
        static TcpClient tcpClient;
        /// <summary>
        /// Target for UDP sends. ReceiveFrom overwrites it with the sender's address, so after a
        /// receive Send replies to whoever sent last.
        /// </summary>
        static EndPoint endPointRemote;
        
        // 通信波特率
        static uint boudrate;
		
        /// <summary>
        /// Milliseconds slept between queue-size samples while a frame is arriving; also the serial
        /// read and write timeout.
        /// </summary>
        static int ReciveCheckInterval = 100;

        /**//// <summary> 
        /// CRC 校验 
        /// </summary> 
        static UInt16 calcCRC(byte[] buff, UInt32 l)
        {
            // CRC-16 with start value 0xFFFF and reflected polynomial 0xA001, as in Modbus RTU.
            // For l = 0 the loop is skipped and 0xFFFF is returned, and lengths above 264 are
            // clamped to 264.
            UInt16 crc16 = 0xffff;
			if( l > 264) l = 264;
            for (int i = 0; i < l; i++)
            {
                crc16 ^= buff[i];

                for (int j = 0; j < 8; j++)
                {
                    // Each bit shifts right, and when the bit shifted out is 1 the polynomial is
                    // XORed in.
                    if ((crc16 & 0x0001) == 1)
                    {
                       crc16 >>= 1;
                       crc16 ^= 0xA001;
                    }
                    else
                       crc16 >>= 1;
                 }
            }
            return crc16;
        } 
        
        /**//// <summary>
        /// 打开通信端口
        /// </summary>
		/// Port: 通信端口，USB/TCP/UDP/COM1/COM2....
		/// localAddr： 本地IP地址
		/// remAddr: 远端IP地址
		/// ipP: IP端口号
		/// isServ: 本软件作为IP服务器还是IP客户端
		/// br: 波特率
        public static bool Open(string port, string locAddr, string remAddr, int ipP, bool isServ, uint br)
        {
			// The settings are stored before anything is opened, so Close, Recive and Send see the
			// chosen transport even if opening fails.
			Port = port;
			localAddr = locAddr;
			remoteAddr = remAddr;
			ipPort = ipP;
			isServer = isServ;
			boudrate = br;


                if(Port == "USB")
		{
			try
			{
                      FT_STATUS ftdiStatus = FT_STATUS.FT_OTHER_ERROR;

			// Opens device index 0, then applies the baud rate and 8 data bits, 2 stop bits, no
			// parity.
			ftdiStatus = FT_Open(0, ref ftdidevice);
			if (ftdiStatus != FT_STATUS.FT_OK)
			{
                            return false;
			}
                    ftdiStatus = FT_SetBaudRate(ftdidevice, boudrate);
                    ftdiStatus = FT_SetDataCharacteristics(ftdidevice, FT_BITS_8, FT_STOP_BITS_2, FT_PARITY_NONE);
			}
			catch (Exception ex)
			{
                            throw ex;
			}
		}
		else if(Port == "TCP")
		{
			if(isServer)
			{
				try
				{
					IPAddress[] ipAddrs = Dns.GetHostAddresses(localAddr);
					// Listens on the first address that the local name resolves to.
					myList = new TcpListener(ipAddrs[0], ipPort); 
					myList.Start();
					// Busy-waits up to 5000 ms for an incoming connection. One connection is
					// accepted, and the listener stays open until Close.
					int tick = System.Environment.TickCount;
					while(!myList.Pending() && (System.Environment.TickCount - tick < 5000));	// 侦听5秒钟，超时返回
					tick = System.Environment.TickCount - tick;
					if(myList.Pending())
						socket = myList.AcceptSocket();
					else
					{
						myList.Stop();
						return false;
					}
				}
				catch (Exception ex)
				{
                                    throw ex;
				}
			}
			else
			{
				try
				{
					tcpClient = new TcpClient();
					// Both timeouts are copied from Delay now, so a later SetDelay does not change
					// them.
					tcpClient.ReceiveTimeout = Delay;
					tcpClient.SendTimeout = Delay;
					IPAddress[] hostAddrLists = Dns.GetHostAddresses(remoteAddr);
					// Connects asynchronously so the attempt can be given up after 5000 ms; on
					// timeout the client is closed and a TimeoutException reaches the caller.
					IAsyncResult ar = tcpClient.BeginConnect(hostAddrLists[0], ipPort, null, null);
					if(!ar.AsyncWaitHandle.WaitOne(5000, false))
					{
						tcpClient.Close();
						throw new TimeoutException();
					}
                                      tcpClient.EndConnect(ar);
				}
				catch (Exception ex)
				{
                                    throw ex;
				}
			}
		}
		else if(Port == "UDP")
		{				
			try
			{
				socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
				IPAddress[] hostAddrLists = Dns.GetHostAddresses(localAddr);
				// Receives on the local address at ipPort, and the remote endpoint below uses the
				// same port number, so both ends must share it.
				socket.Bind(new IPEndPoint(hostAddrLists[0], ipPort));
				hostAddrLists = Dns.GetHostEntry(remoteAddr).AddressList;
				endPointRemote = new IPEndPoint(hostAddrLists[0], ipPort);
				socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveTimeout, Delay);
			}
			catch (Exception ex)
			{
                           throw ex;
			}
		}
		else
		{							
			try
			{
				// 8 data bits, no parity and two stop bits, the same framing as the USB path.
				IOPort = new SerialPort(port, (int)boudrate, Parity.None, 8, StopBits.Two);
                                if (IOPort == null)
                                    return false;
                                // Short timeouts are enough because Recive only reads bytes
                                // already counted as waiting.
                                IOPort.ReadTimeout = ReciveCheckInterval;
                                IOPort.WriteTimeout = ReciveCheckInterval;
				IOPort.Open();
			}
			catch (Exception ex)
			{
                            throw ex;
			}
		}

                return true;
        }
		
        /// <summary>
        /// 关闭通信端口
        /// </summary>
        public static void Close()
        {
			try
			{
				// Releases whatever Open created for the current Port; in TCP mode it closes the
				// accepted socket, the listener and the client, skipping any that are null.
				if(Port == "USB")
				{
					FT_Close(ftdidevice);
				}
				else if(Port == "TCP")
				{
					if(socket != null)	socket.Close();
					if(myList != null)	myList.Stop();
					if(tcpClient != null)
						tcpClient.Close();
				}
				else if(Port == "UDP")
				{
					if(socket != null)	
						socket.Close();
				}	
				else
				{
					if( IOPort != null )
						IOPort.Close();
				}
			}
			catch (Exception ex)
			{
                            throw ex;
			}
		}
		
        /// <summary>
        /// 从端口读数据，超时后停止读取
        /// </summary>
        public static UInt32 Recive(ref byte[] buff)
        {
            // Returns the payload length without the two CRC bytes. It returns 0 on timeout, on a
            // frame of two bytes or fewer, or on a CRC mismatch. The received bytes, CRC included,
            // are left in buff, which must hold at least 265 bytes, the largest read.
            UInt32	bytes = 0;
            UInt32	bytes1 = 0;
            UInt16	crc;
            int		tick;

            if( Port == "USB" )
            {
                UInt32 tmp = 0;
                
                // Phase one polls the receive queue size until a byte arrives or Delay ms pass.
                tick = System.Environment.TickCount;
                do
                {
                    FT_GetStatus(ftdidevice, ref bytes, ref tmp, ref tmp);
                } while (bytes == 0 && ((System.Environment.TickCount - tick) < Delay));
                if (bytes == 0)
                {
                    return 0;
                }
                // Phase two treats the frame as complete once the queue size is unchanged across
                // one ReciveCheckInterval sleep. For example, samples of 4, 12 and 12 stop at the
                // third sample with 12 bytes.
                do
                {
                    bytes1 = bytes;
                    System.Threading.Thread.Sleep(ReciveCheckInterval);
                    FT_GetStatus(ftdidevice, ref bytes, ref tmp, ref tmp);
                } while ( bytes != bytes1 );
                // At most 265 bytes are read; anything beyond stays queued for the next call.
                if (bytes > 265)
                    bytes = 265;
                FT_Read(ftdidevice, buff, bytes, ref bytes1);
            }
			else if(Port == "TCP")
			{
				try
				{			
					if(isServer)
					{
						if(socket != null)
						{
                            // Same two-phase wait as the USB path, using the byte count the socket
                            // reports as available.
                            tick = System.Environment.TickCount;
                            do
                            {
                                bytes = (UInt32)socket.Available;
                            } while (bytes == 0 && ((System.Environment.TickCount - tick) < Delay));
                            if (bytes == 0)
                            {
                                return 0;
                            }
                            do
                            {
                                bytes1 = bytes;
                                System.Threading.Thread.Sleep(ReciveCheckInterval);
                                bytes = (UInt32)socket.Available;
                            } while (bytes != bytes1);
                            if (bytes > 265)
                                bytes = 265;
                            socket.Receive(buff, (int)bytes, SocketFlags.None);                            
						}
                        else
                        {
                            return 0;
                        }
					}
					else
					{
						if(tcpClient != null)
						{
	                        NetworkStream ns = tcpClient.GetStream();
	                        // Waits up to Delay ms for data, then takes whatever one Read returns,
	                        // up to 265 bytes, without the settling wait used by the other paths.
	                        tick = System.Environment.TickCount;
	                        while (!ns.DataAvailable && System.Environment.TickCount-tick < Delay);
	                        if (!ns.DataAvailable)	// Return if never get data
	                        {
	                            return 0;
	                        }
	                        ns.ReadTimeout = Delay;
	                        bytes = (UInt32)ns.Read(buff, 0, 265);
						}
                        else
                        {
                            return 0;
                        }
                    }
                }                
				catch (Exception ex)
				{
                                    throw ex;
				}
			}
			else if(Port == "UDP")
			{
				if(socket != null)
				{
                    tick = System.Environment.TickCount;
					try
					{
	                        // One datagram per call. With the receive timeout set in Open, no data
	                        // within Delay ms raises an exception rather than returning 0.
	                        bytes = (UInt32)socket.ReceiveFrom(buff, ref endPointRemote);
					}
					catch (Exception ex)
					{
                                            throw ex;
					}
				}
                else
                {
                    return 0;
                }
            }
			else
            {
                // 在超时时间内读取数据 
                tick = System.Environment.TickCount;
                // Same two-phase wait as the USB path, using the serial port's BytesToRead.
                do
                {
                    bytes = (UInt32)IOPort.BytesToRead;
                } while (bytes == 0 && ((System.Environment.TickCount - tick) < Delay));
				if(bytes == 0)
                {
                    return 0;
                }
                // 此时所有数据可否已经发送完毕？
                do
                {
                    bytes1 = bytes;
                    System.Threading.Thread.Sleep(ReciveCheckInterval);
                    bytes = (UInt32)IOPort.BytesToRead;                    
                } while ( bytes != bytes1 );
                if (bytes > 265)
                    bytes = 265;
                IOPort.Read(buff, 0, (int)bytes);
            }

            // CRC校验
            if (bytes > 2 && bytes < 266)
            {
                // The CRC covers all but the last two bytes, which carry it low byte first. For
                // example, with 5 bytes the CRC of bytes 0 to 2 must equal buff[3] (low) and
                // buff[4] (high), and 3 is returned. Frames over 265 bytes, which only UDP can
                // deliver, are rejected.
                crc = calcCRC(buff, bytes - 2);
                byte hiCRC, loCRC;
                loCRC = (byte)(crc & 0xff);
                hiCRC = (byte)(crc >> 8);
                if (loCRC != buff[bytes - 2] || hiCRC != buff[bytes - 1])
                {
                    return 0;
                }
                else
                    return (uint)bytes - 2;
            }
            else
                return 0;
        }

        /// <summary>
        /// 向端口写数据
        /// </summary>
        public static void Send(Byte[] buff, UInt32 l)
        {
            UInt32 t;

            // Appends the CRC of the first l bytes to buff in place, low byte first, so buff needs
            // room for l + 2 bytes. For example, l = 6 writes buff[6] and buff[7] and sends 8
            // bytes.
            UInt16 crc = calcCRC(buff, l);
            buff[l++] = (byte)(crc);
            buff[l++] = (byte)(crc >> 8);
            if (Port == "USB")
            {
                t = 0;
                FT_Write(ftdidevice, buff, (UInt32)l, ref t);
            }
            else if (Port == "TCP")
            {
				try
				{	
					if(isServer)
					{
						if(socket != null)
							socket.Send(buff, (int)l, SocketFlags.None);
					}
					else 
					{
						if(tcpClient != null)
						{
							NetworkStream ns = tcpClient.GetStream(); 			
							// The client stream uses a fixed 1000 ms write timeout, not Delay.
							ns.WriteTimeout = 1000;
							ns.Write(buff, 0, (int)l);
						}
					}
				}
				catch (Exception ex)
				{
                                    throw ex;
				}
			}
			else if(Port == "UDP")
			{
				// Goes to endPointRemote, which after any UDP receive is the last sender's
				// address.
				if(socket != null)
					socket.SendTo(buff, (int)l, SocketFlags.None, endPointRemote);
			}
			else
                IOPort.Write(buff, 0, (int)l);
		}
	}
}
