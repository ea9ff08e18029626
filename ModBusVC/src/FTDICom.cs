/*
 * Polls a Modbus RTU slave on the first FTDI USB serial device through the FTD2XX driver. Each
 * cycle it either reads a block of holding registers with function 3 or, when a write is pending,
 * sends one value with function 16 instead. Run builds each request in a fresh buffer, Send
 * appends the CRC and writes it, and Recive waits for the reply, checks its CRC and returns its
 * length without the CRC. Results go to the public Values array and Log string, and the Update
 * callback is invoked so the caller can read them.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace ModBusVC
{
    public class FTDICom
    {
        /// <summary>
        /// Invoked with no arguments after each poll cycle, after a failed open and on stop; the
        /// caller reads Log and Values from the object.
        /// </summary>
        public delegate void Update();

        #region FTDI Defines
        private const uint FT_BAUD_300=300;
        private const uint FT_BAUD_600=600;
        private const uint FT_BAUD_1200=1200;
        private const uint FT_BAUD_2400=2400;
        private const uint FT_BAUD_4800=4800;
        private const uint FT_BAUD_9600=9600;
        private const uint FT_BAUD_14400=14400;
        private const uint FT_BAUD_19200=19200;
        private const uint FT_BAUD_38400=38400;
        private const uint FT_BAUD_57600=57600;
        private const uint FT_BAUD_115200=115200;
        private const uint FT_BAUD_230400=230400;
        private const uint FT_BAUD_460800=460800;
        private const uint FT_BAUD_921600=921600;

        private const byte FT_BITS_8 = (byte) 8;
        private const byte FT_BITS_7 = (byte) 7;
        private const byte FT_BITS_6 = (byte) 6;
        private const byte FT_BITS_5 = (byte) 5;

        /// <summary>
        /// Stop-bit and parity values are driver codes, not counts: one stop bit is code 0 and two
        /// stop bits code 2.
        /// </summary>
        private const byte FT_STOP_BITS_1 = (byte) 0;
        private const byte FT_STOP_BITS_1_5 = (byte) 1;
        private const byte FT_STOP_BITS_2 = (byte) 2;

        private const byte FT_PARITY_NONE = (byte) 0;
        private const byte FT_PARITY_ODD = (byte) 1;
        private const byte FT_PARITY_EVEN = (byte) 2;
        private const byte FT_PARITY_MARK = (byte) 3;
        private const byte FT_PARITY_SPACE = (byte) 4;

        /// <summary>
        /// Only FT_OK (0) means success; the other codes count up from 1 in the order listed.
        /// </summary>
        enum FT_STATUS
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
        } ;

        /// <summary>
        /// The handle is a uint filled in by FT_Open and passed to every later driver call.
        /// </summary>
        [DllImport("FTD2XX.dll")]
        private static extern FT_STATUS FT_Open(uint uiPort, ref uint ftHandle);

        [DllImport("FTD2XX.dll")]
        private static extern FT_STATUS FT_Close(uint ftHandle);
        
        [DllImport("FTD2XX.dll")]
        private static extern FT_STATUS FT_Read(uint ftHandle, byte[] lpBuffer, uint dwBytesToRead, ref uint lpdwBytesReturned);

        [DllImport("FTD2XX.dll")]
        private static extern FT_STATUS FT_Write(uint ftHandle, byte[] lpBuffer, uint dwBytesToRead, ref uint lpdwBytesWritten);
        
        [DllImport("FTD2XX.dll")]
        private static extern FT_STATUS FT_SetBaudRate(uint ftHandle, uint dwBaudRate);
        
        [DllImport("FTD2XX.dll")]
        private static extern FT_STATUS FT_SetDataCharacteristics(uint ftHandle, byte uWordLength, byte uStopBits, byte uParity);
                
        [DllImport("FTD2XX.dll")]
        private static extern FT_STATUS FT_GetStatus(uint ftHandle, ref uint lpdwAmountInRxQueue, ref uint lpdwAmountInTxQueue, ref uint lpdwEventStatus);
        #endregion

        /// <summary>
        /// Modbus CRC-16 over the first l bytes: start at 0xFFFF, XOR in each byte, then shift
        /// right eight times, XORing with 0xA001 whenever the bit shifted out was 1. Lengths above
        /// 264 are cut to 264. The caller sends the low byte of the result first.
        /// </summary>
        private ushort calcCRC(byte[] buff, uint l) 
        {
            ushort w_CRC = 0xFFFF;
            if ( l > 264 ) l = 264;

            for (int i=0; i<l; i++) 
            {
                unchecked 
                {
                    w_CRC ^= (ushort)buff[i];
                }

                for(int j=0; j<8; j++) 
                {
                    if( (w_CRC & 1) == 1) 
                    {
                        w_CRC = (ushort)((w_CRC>>1)^0xA001);
                    }
                    else 
                    {
                        w_CRC>>= 1;
                    }
                }
            }

            return (w_CRC);
        }
            
        /// <summary>
        /// Device handle set by Open and used by Send, Recive and Close; it has no meaning before
        /// Open succeeds.
        /// </summary>
        private uint ftdidevice;
        
        /// <summary>
        /// Opens device index 0 and sets 9600 baud, 8 data bits, 2 stop bits and no parity; only
        /// the FT_Open status decides the return value.
        /// </summary>
        private bool Open() 
        {
            FT_STATUS ft_res = FT_STATUS.FT_OTHER_ERROR;
            ft_res = FT_Open(0, ref ftdidevice);
            if ( ft_res != FT_STATUS.FT_OK ) 
            {
                return false;
            }

            ft_res = FT_SetBaudRate(ftdidevice, FT_BAUD_9600);
            ft_res = FT_SetDataCharacteristics(ftdidevice, FT_BITS_8, FT_STOP_BITS_2, FT_PARITY_NONE);

            return true;
        }
        
        private void Close()
        {
            FT_Close(ftdidevice);
        }

        /// <summary>
        /// Reads one reply frame into buff and returns its length without the two CRC bytes. It
        /// returns 0 on timeout, on a reply longer than buff, on a bad CRC, or when the length is
        /// outside 3 to 265.
        /// </summary>
        private uint Recive(byte[] buff)
        {
            uint rxqueue = 0, bufflen = 0, TXqueue = 0;
            // First phase: polls the receive queue until a byte arrives or 500 ms have passed
            // since the call.
            int tc = System.Environment.TickCount;

            do 
            {
                FT_GetStatus(ftdidevice, ref rxqueue, ref TXqueue, ref TXqueue);
            }while ( rxqueue == 0 && System.Environment.TickCount - tc < 500);

            if ( rxqueue == 0 ) return 0;

            // Second phase: the frame counts as complete once the queued length is unchanged
            // across a 20 ms sleep. Resetting rxqueue to 0 makes the first comparison against an
            // empty queue, so a frame that is still arriving keeps the loop going.
            rxqueue = 0;
            do 
            {
                bufflen = rxqueue;
                Thread.Sleep(20);
                FT_GetStatus(ftdidevice, ref rxqueue, ref TXqueue, ref TXqueue);
            }while (rxqueue != bufflen );

            // A reply larger than buff is read out in buff-sized chunks and thrown away, so it
            // does not stay queued for the next cycle. The loop also stops if a read returns no
            // bytes.
            if (rxqueue > (uint)buff.Length)
            {
                uint left = rxqueue;
                while (left > 0)
                {
                    uint chunk = left < (uint)buff.Length ? left : (uint)buff.Length;
                    bufflen = 0;
                    FT_Read(ftdidevice, buff, chunk, ref bufflen);
                    if (bufflen == 0) break;
                    left = bufflen < left ? left - bufflen : 0;
                }
                return 0;
            }

            FT_Read(ftdidevice, buff, rxqueue, ref bufflen);

            // Example: a 7-byte reply is checked over its first 5 bytes, and 5 is returned.
            if (rxqueue > 2 && rxqueue < 266 ) 
            {
                ushort crc = calcCRC(buff, rxqueue-2);
                byte crch = (byte)(crc>>8);
                byte crcl = (byte)(crc);

                // The CRC arrives low byte first, matching the order Send writes it.
                if ( buff[rxqueue-2] != crcl || buff[rxqueue-1] != crch) 
                {
                    return 0;
                }
                return (rxqueue-2);
            }

            return (0);
        }

        /// <summary>
        /// Appends the CRC low byte first after the first l bytes and writes l+2 bytes, so buff
        /// needs two free bytes past l. A 6-byte read request goes out as 8 bytes.
        /// </summary>
        private void Send(byte[] buff, uint l)
        {
            ushort crc = calcCRC(buff, l);
            buff[l++] = (byte) crc;
            buff[l++] = (byte) (crc >> 8);

            uint bl = 0;
                        
            FT_Write( ftdidevice, buff, l, ref bl);
         }
         
        /// <summary>
        /// When set, each value spans two 16-bit registers. Register addresses and counts are
        /// doubled, and the word holding the low 16 bits comes first.
        /// </summary>
        public bool _32bit;
        /// <summary>
        /// DevAddr is the slave address in byte 0 of every frame; Addr is the first value read, No
        /// the number of values, and ComPeriod the pause in seconds between cycles.
        /// </summary>
        public byte DevAddr;
        public ushort Addr;
        public byte No;
        public byte ComPeriod;
        private Update update;
        
        /// <summary>
        /// Inside Run, Abort is set only when Open fails, so a running poll stops only after an
        /// outside write sets it.
        /// </summary>
        public bool Abort;
        public string Log;

        /// <summary>
        /// Replaced with a new array after each successful read and left as is when a cycle fails.
        /// </summary>
        public uint[] Values;

        /// <summary>
        /// The pending write is stored by SetRegister and consumed by the next cycle of Run.
        /// </summary>
        private ushort to_set_addr;
        private uint to_set_value;
        private bool set_on;

        /// <summary>
        /// Defaults are slave 1, start address 0, 63 values and a one-second period.
        /// </summary>
        public FTDICom(Update ud)
        {
            update = ud;
            DevAddr = 1;
            Addr = 0;
            No =63;
            ComPeriod = 1;
            Abort = false;
            Log = "Stop";
            set_on = false;
        }

        /// <summary>
        /// The write is sent in place of the next cycle's read. A second call before that
        /// overwrites the first.
        /// </summary>
        public void SetRegister(ushort a, uint v)
        {
            to_set_addr = a;
            to_set_value = v;
            set_on = true;
        }

        /// <summary>
        /// Blocks while Abort is false, sending one request per cycle, then calls update and sleeps
        /// 1000*ComPeriod ms; ComPeriod 0 gives no pause.
        /// </summary>
        public void Run()
        {
            if (!Open())
            {
                Log = "Can't connected to device!\nPlease check connection.";
                Abort = true;
                update();
                return;
            }

            while (!Abort)
            {
                // The same buffer holds the request and is then overwritten by the reply; 265
                // bytes bounds the longest reply Recive will CRC-check.
                byte[] tmpbuff = new byte[265];
                if (set_on)
                {
                    tmpbuff[0] = DevAddr;
                    tmpbuff[1] = 16;

                    if (_32bit) 
                    {
                        // Example: value 0x12345678 at address 5 goes to registers 10 and 11 as
                        // bytes 56 78 12 34, low word first and each word high byte first.
                        ushort spc=(ushort) (to_set_addr*2);
                        tmpbuff[2] = (byte)((spc>>8)&0xff);
                        tmpbuff[3] = (byte)(spc&0xff);
                        tmpbuff[4] = 0;
                        tmpbuff[5] = (byte)(2);
                        tmpbuff[6] = (byte)(4);
                        tmpbuff[7] = (byte)((to_set_value>>8)&0xff);
                        tmpbuff[8] = (byte)((to_set_value)&0xff);
                        tmpbuff[9] = (byte)((to_set_value>>24)&0xff);
                        tmpbuff[10] = (byte)((to_set_value>>16)&0xff);
                        Send(tmpbuff, 11);
                    }
                    else
                    {
                        // One register with a byte count of 2; only the low 16 bits of the value
                        // are sent.
                        tmpbuff[2] = (byte)((to_set_addr>>8)&0xff);
                        tmpbuff[3] = (byte)((to_set_addr)&0xff);
                        tmpbuff[4] = 0;
                        tmpbuff[5] = (byte)(1);
                        tmpbuff[6] = (byte)2;
                        tmpbuff[7] = (byte)((to_set_value>>8)&0xff);
                        tmpbuff[8] = (byte)((to_set_value)&0xff);
                        Send(tmpbuff, 9);
                    }

                    uint wl = Recive(tmpbuff);

                    // Any failure in Recive returns 0, so timeouts and CRC errors all land here.
                    if ( wl < 3 ) 
                    {
                        Log = "Communication error!";
                    }
                    else if ( tmpbuff[1] > 0x80 ) 
                    {
                        // A function byte above 0x80 marks an exception reply, whose third byte is
                        // the code. Codes other than 1 to 5 leave Log unchanged, and so does a
                        // normal write reply.
                        switch(tmpbuff[2]) 
                        {
                            case 1:
                                Log = "Not supported";
                                break;
                            case 2:
                                Log = "Illegal address";
                                break;
                            case 3:
                                Log = "Illegal value";
                                break;
                            case 4:
                                Log = "Command not allowed";
                                break;
                            case 5:
                                Log = "Out of range";
                                break;
                        }
                    }
                    // The pending write is cleared whether it succeeded or not, so a failed write
                    // is not retried.
                    set_on = false;
                }
                else
                {
                    tmpbuff[0] = DevAddr;
                    // The request is address, function 3, start register, then register count,
                    // with a high count byte of 0.
                    tmpbuff[1] = 3;                
                
                    if ( _32bit ) 
                    {
                        ushort spc= (ushort) (Addr*2);
                        tmpbuff[2] = (byte)((spc>>8)&0xff);
                        tmpbuff[3] = (byte)(spc&0xff);
                    }
                    else 
                    {
                        tmpbuff[2] = (byte)((Addr>>8)&0xff);
                        tmpbuff[3] = (byte)(Addr&0xff);
                    }

                    tmpbuff[4] = 0;

                    if ( _32bit ) 
                    {
                        // In 32-bit mode, No values take No*2 registers, and the cast keeps only
                        // the low 8 bits of that product.
                        tmpbuff[5] = (byte)(No*2);
                    }
                    else
                    {
                        tmpbuff[5] = (byte)(No);
                    }

                    Send(tmpbuff,6);

                    uint rl = Recive(tmpbuff);
                    if ( rl < 3 ) 
                    {
                        Log = "Communication error!";
                    }
                    else 
                    {
                        if ( tmpbuff[1] > 0x80 ) 
                        {
                            switch(tmpbuff[2]) 
                            {
                                case 1:
                                    Log = "Not supported";
                                    break;
                                case 2:
                                    Log = "Illegal address";
                                    break;
                                case 3:
                                    Log = "Illegal value";
                                    break;
                                case 4:
                                    Log = "Command not allowed";
                                    break;
                                case 5:
                                    Log = "Out of range";
                                    break;
                            }
                        }
                        else 
                        {
                            // rl excludes the CRC, so the address, function and byte-count bytes
                            // account for the 3. Example: No=63 in 16-bit mode gives a byte count
                            // of 126 and rl of 129.
                            if ( rl-3 != tmpbuff[2] ) 
                            {
                                Log = "Wrong length of communicate.";
                            }
                            else
                            {
                                int i=0;
                                if ( _32bit ) 
                                {
                                    Values = new uint[tmpbuff[2]/4];
                                    for (i=0; i<tmpbuff[2]/4; i++) 
                                    {
                                        // Reverses the write layout: the first word gives bits
                                        // 15..0 and the second gives bits 31..16.
                                        Values[i] = (uint) ( ((uint)tmpbuff[3+i*4])<<8 | ((uint)tmpbuff[3+i*4+1]) | ((uint)tmpbuff[3+i*4+2]<<24) | ((uint)tmpbuff[3+i*4+3]<<16));
                                    }
                                }
                                else
                                {
                                    Values = new uint[tmpbuff[2]/2];
                                    for (i=0; i<tmpbuff[2]/2; i++)
                                    {
                                        // Each register is high byte first.
                                        Values[i] = (uint) ( (uint)tmpbuff[3+i*2]<<8 | ((uint)tmpbuff[3+i*2+1]));
                                    }
                                }
                                Log = "Run";
                            }
                        }
                    }
                }
                
                update();
                // The sleep runs after every cycle, including failed ones, so errors are retried
                // once per period.
                Thread.Sleep(1000 * ComPeriod);
            }
            // Log and update are set before Close, so the caller sees "Stop" while the device is
            // still open.
            Log = "Stop";
            update();
            Close();
        }
    }
}
