/*
 * Talks Modbus RTU over one serial port shared by every instance: it opens and closes the port,
 * builds requests with a CRC-16, sends them, reads a fixed-size reply, checks the reply CRC and
 * decodes it. Requests go through BudujWiadomosc and TworzCRC, and replies go through
 * SprawdzOdpowiedz and HexToBit. The register readers (WyslijFn3, readMultiRegister,
 * identyfiDevice) write decoded values into a Device and push it to DeviceRepository. readBitValue
 * turns a register's bits into Device flags, choosing the layout by register address. Most
 * exchanges are a write, a fixed sleep and a single read on the shared buffers, so the port must
 * be opened first and calls must not overlap. Device.ErrorStep counts failed exchanges and goes
 * back to zero after a good one.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using System.Windows;


namespace Belsavia
{
    /// <summary>
    /// Instances hold no port of their own: the connection lives in the static field, so every
    /// instance works on the same port.
    /// </summary>
    class Modbus
    {
        
        public byte crcHigh { get; set; }
        public byte crcLow { get; set; }

        /// <summary>
        /// Shared by all instances, so its open state, settings and input and output buffers are
        /// common to every call in this class.
        /// </summary>
        public static SerialPort sp = new SerialPort();
       
        /// <summary>
        /// Metoda otwierajaca port COM
        /// </summary>
        /// <param name="portName">Nazwa portu</param>
        /// <param name="baudRate">Prędkość.</param>
        /// <param name="databits">Ilość bitów danych.</param>
        /// <param name="parity">Parzystość.</param>
        /// <param name="stopBits">Bity STOP.</param>
        /// <returns>Informacja zwrotna z wyniku operacji.</returns>
        public bool Otworz(string portName, int baudRate, int databits, Parity parity, StopBits stopBits)
        {
            // An open port is left untouched and reported as false, so calling again cannot change
            // the settings; close it first with zamknijCOM.
            if (!sp.IsOpen)
            {
                //Ustawienie parametrów portu
                sp.PortName = portName;
                sp.BaudRate = baudRate;
                sp.DataBits = databits;
                sp.Parity = parity;
                sp.StopBits = stopBits;

                //Ustawienie czasu odpowiedzi i linii transmisji
                sp.ReadTimeout = 210;
                // With these 210 ms timeouts, a blocking Read, Write or ReadByte that gets no data
                // throws TimeoutException instead of waiting forever, and the readers below count
                // that as a failed exchange.
                sp.WriteTimeout = 210;

                //Otwarcie portu
                try
                {
                    // Any failure to open, such as a missing or busy port, is swallowed and turned
                    // into false, and the reason is not kept.
                    sp.Open();
                }
                catch (Exception ex)
                { return false; }
                return true;
            }
            else { return false; }
        }
        public void changePortName(string name)
        {
            // SerialPort accepts a new name only while it is closed, so call this before Otworz or
            // after zamknijCOM.
            sp.PortName = name;
        }
        /// <summary>
        /// Metoda zamykajaca port COM
        /// </summary>
        /// <returns>Informacja zwrotna z wyniku operacji</returns>
        public bool zamknijCOM()
        {
            // Closing a port that is already closed returns false without a message, while a
            // failing Close shows the error in a message box and also returns false.
            if (sp.IsOpen)
            {
                //Zamknięcie portu
                try 
                {
                    sp.Close();
                }
                catch (Exception ex)
                { MessageBox.Show("Blad zamykania " + sp.PortName + ": " + ex.Message); return false; }

                return true;
            }
            else { return false; }
        }
        /// <summary>
        /// Static, so the current port name can be read without an instance.
        /// </summary>
        public static string getComName()
        {
            return sp.PortName;
        }
        /// <summary>
        /// Metoda tworzaca pakiet CRC (MODBUS-RTU)
        /// </summary>
        /// <param name="wiadomosc">Wysyłana wiadomość (Wymagane jest jej pelne przeslanie).</param>
        /// <param name="CRC">Zwraca wygenerowany pakiet CRC (Dwa bajty).</param>
        private void TworzCRC(byte[] wiadomosc, ref byte[] CRC)
        {
            //Zadeklarowanie wartości początkowych
            ushort CRCFull = 0xFFFF;
            byte CRCHigh = 0xFF, CRCLow = 0xFF;

            //Generowanie sumy kontrolnej
            for (int i = 0; i < (wiadomosc.Length - 2); i++)
            {
                // Modbus RTU CRC-16: start at 0xFFFF, XOR each byte into the low end, then shift
                // right eight times, XORing 0xA001 whenever a 1 bit falls out. The loop stops two
                // bytes short of the end because the array carries its own CRC slot there, so
                // callers pass the whole frame, with the two CRC bytes either still to be filled
                // or already received.
                CRCFull = (ushort)(CRCFull ^ wiadomosc[i]);
                for (int j = 0; j < 8; j++)
                {
                    ushort LSB = (ushort)(CRCFull & 0x0001);
                    CRCFull = (ushort)((CRCFull >> 1) & 0x7FFF);
                    if (LSB == 1)
                    { CRCFull = (ushort)(CRCFull ^ 0xA001); }
                }
            }
            //Przypisanie wyniku
            CRC[1] = CRCHigh = (byte)((CRCFull >> 8) & 0xFF);
            // The low byte goes in CRC[0], which callers place first in the frame, because Modbus
            // RTU sends the CRC low byte before the high byte.
            CRC[0] = CRCLow = (byte)(CRCFull & 0xFF);
        }

        /// <summary>
        /// Metoda konstruująca wiadomość
        /// </summary>
        /// <param name="adres">Adres slave.</param>
        /// <param name="funkcja">Kod funkcji.</param>
        /// <param name="adres_zminnej">Adres zmiennej.</param>
        /// <param name="ilosc_wartosc">Ilość rejestrów do odczytania ew. wartość do zapisania (2B).</param>
        /// <param name="wiadomosc">Skonstruowana wiadomość jako parametr wyjściowy (8B).</param>
        /// <returns>Skonstruowana wiadomość (string).</returns>
        public string BudujWiadomosc(byte adres, byte funkcja, int adres_zminnej, int ilosc_wartosc, ref byte[] wiadomosc)
        {
            // wiadomosc must hold at least eight bytes: bytes 0 to 5 are written here, the CRC
            // goes in the last two, and the returned text reads indices 0 to 7.
            byte[] CRC = new byte[2];

            wiadomosc[0] = adres;
            wiadomosc[1] = funkcja;
            // The register address and the count or value go big-endian, high byte first. The
            // casts keep only the low 16 bits, so 0x0800 becomes 8, 0.
            wiadomosc[2] = (byte)(adres_zminnej >> 8);
            wiadomosc[3] = (byte)(adres_zminnej);
            wiadomosc[4] = (byte)(ilosc_wartosc >> 8);
            wiadomosc[5] = (byte)(ilosc_wartosc);

            // The CRC must be computed after bytes 0 to 5 are filled, because it covers them.
            TworzCRC(wiadomosc, ref CRC);
            wiadomosc[wiadomosc.Length - 2] = CRC[0];
            wiadomosc[wiadomosc.Length - 1] = CRC[1];

            // Gives the eight request bytes in decimal joined by " . ". For slave 1, function 3,
            // register 0x0800 and count 1 it starts with "1 . 3 . 8 . 0 . 0 . 1 . " and ends with
            // the two CRC bytes.
            return (wiadomosc[0].ToString() + " . " + wiadomosc[1].ToString() + " . " + wiadomosc[2].ToString() + " . " + wiadomosc[3].ToString() + " . " + wiadomosc[4].ToString() + " . " + wiadomosc[5].ToString() + " . " + wiadomosc[6].ToString() + " . " + wiadomosc[7].ToString());
        }


        /// <summary>
        /// Metoda sprawdzająca poprawność odpowiedzi z urządzenia
        /// </summary>
        /// <param name="odpowiedz">Odpowiedź przesłana przez urządzenie slave.</param>
        /// <returns>Informacja zwrotna z wyniku operacji.</returns>
        private bool SprawdzOdpowiedz(byte[] odpowiedz)
        {
            byte[] CRC = new byte[2];
            TworzCRC(odpowiedz, ref CRC);
            // The CRC is recomputed over every byte except the last two and compared with those
            // two. Because it is taken from the end of the buffer, the buffer length must match
            // the expected reply length.
            if (CRC[0] == odpowiedz[odpowiedz.Length - 2] && CRC[1] == odpowiedz[odpowiedz.Length - 1])
            { return true; }
            else { return false; }
        }
        /// <summary>
        /// Metoda odbierająca odpowiedź z urządzenia.
        /// </summary>
        /// <param name="odpowiedz">Zwrócona odpowiedź.</param>
        private void OdbierzOdp(ref byte[] odpowiedz)
        {
            // Reads one byte at a time until the buffer is full. Each ReadByte waits up to
            // ReadTimeout (210 ms), and a missing byte throws TimeoutException to the caller, so
            // this never returns a half-filled buffer.
            for (int j = 0; j < odpowiedz.Length; j++)
                odpowiedz[j] = (byte)sp.ReadByte();
        }
        /// <summary>
        /// Metoda konwertujaca odebrane i wybrane lementy z hex na bit w dec
        /// </summary>
        /// <param name="tab">Tablica</param>
        /// <param name="position1">Wybrany element 1.</param>
        /// <param name="position2">Wybrany element 2.</param>
        /// <returns></returns>
        public int HexToBit(byte[] tab, int position1, int position2)
        {
            Int32 a;
            // Joins a big-endian pair into a 16-bit value and reads it as signed. For example,
            // 0xFF, 0x38 gives 65336 and then -200, and 0x80, 0x00 gives -32768.
            a = (tab[position1] * 256 + tab[position2]);

            // Values from 32768 to 65535 are moved down by 65536, which gives the signed range
            // -32768 to 32767. Lower values pass through unchanged.
            if (a >= 32768)
            {
                a -= 32768;
                a -= 32768;
                return a;
            }

            else
                return a;
        }
        /// <summary>
        /// Metoda wysyłająca żądanie odczytu, używając funkcja odczytu numer 0x01
        /// </summary>
        /// <param name="adres">Adres slave.</param>
        /// <param name="adrespoczatkowy">Adres rejestru z którego chcemy odczytać wartość.</param>
        /// <param name="ilosc">Ilość rejestów do odczytu.</param>
        /// <param name="wartosci">Tablica przechowywująca odczytane informacje.</param>
        /// <returns></returns>
        public string WyslijFn1(byte adres, ushort adrespoczatkowy, ushort ilosc, ref short[] wartosci)
        {
            // Returns only the request text from BudujWiadomosc; the values that were read come
            // back through wartosci.
            string wiadomosc = null;
            string odebranaramka = "";

            byte[] noweDane = new byte[8];
            // The expected reply is address, function, byte count, one bit per coil packed into
            // ceil(ilosc / 8) bytes and 2 CRC bytes. For example, 10 coils give a 7-byte reply.
            byte[] pakietodp = new byte[5 + (ilosc + 7) / 8];
            int[] pakietdec = new int[ilosc];


            #region FN1
            wiadomosc = BudujWiadomosc(adres, 0x01, adrespoczatkowy, ilosc, ref noweDane);

           

            //Wysyłanie i pobranie danych
            try
            {
                // The 100 ms pause gives the slave time to answer before the single Read. That
                // Read takes whatever bytes have arrived, up to the buffer length; bytes that have
                // not arrived stay zero, and the CRC check decides whether the frame is used.
                sp.Write(noweDane, 0, noweDane.Length);
                Thread.Sleep(100);
                sp.Read(pakietodp, 0, pakietodp.Length);
                Thread.Sleep(100);
                for (int i = 0; i < pakietodp.Length; i++)
                {
                    odebranaramka = odebranaramka + pakietodp[i].ToString()+ " . ";
                }
            }
            catch (Exception ex) { MessageBox.Show("Blad czytania: " + ex.Message); }

            //Wypełnienie zmiennych przesłanymi danymi
            if (SprawdzOdpowiedz(pakietodp))
            {
                // wartosci is replaced only when the CRC matches, so on a bad or missing reply the
                // caller's array stays as it was. Exceptions are shown in a message box instead of
                // being thrown.
                wartosci = new short[ilosc];
                for (int i = 0; i < ilosc; i++)
                {
                    // Coil i is bit i % 8 of data byte i / 8, lowest bit first.
                    pakietdec[i] = (pakietodp[3 + i / 8] >> (i % 8)) & 1;
                    wartosci[i] = (short)pakietdec[i];
                }
            }
            #endregion

            return wiadomosc;
        }
        /// <summary>
        /// Metoda wysyłająca żądanie odczytu, używając funkcja odczytu numer 0x02
        /// </summary>
        /// <param name="adres">Adres slave.</param>
        /// <param name="adrespoczatkowy">Adres rejestru z którego chcemy odczytać wartość.</param>
        /// <param name="ilosc">Ilość rejestów do odczytu.</param>
        /// <param name="wartosci">Tablica przechowywująca odczytane informacje.</param>
        /// <returns></returns>
        public string WyslijFn2(byte adres, ushort adrespoczatkowy, ushort ilosc, ref short[] wartosci)
        {
            // The same exchange as WyslijFn1, but with function 0x02 and no pause after the read;
            // the reply layout and the bit unpacking are the same.
            string wiadomosc=null;
            string odebranaramka = "";

            byte[] noweDane = new byte[8];
            byte[] pakietodp = new byte[5 + (ilosc + 7) / 8];
            int[] pakietdec = new int[ilosc];


            #region FN2
            wiadomosc = BudujWiadomosc(adres, 0x02, adrespoczatkowy, ilosc, ref noweDane);
            

            //Wysyłanie i pobranie danych
            try
            {
                sp.Write(noweDane, 0, noweDane.Length);
                Thread.Sleep(100);
                sp.Read(pakietodp, 0, pakietodp.Length);
                for (int i = 0; i < pakietodp.Length; i++)
                {
                    odebranaramka = odebranaramka + pakietodp[i].ToString() + " . ";
                }
            }
            catch (Exception ex) { MessageBox.Show("Blad czytania: " + ex.Message); }

            //Wypełnienie zmiennych przesłanymi danymi
            if (SprawdzOdpowiedz(pakietodp))
            {
                wartosci = new short[ilosc];
                for (int i = 0; i < ilosc; i++)
                {
                    // Input i is bit i % 8 of data byte 3 + i / 8, so with 10 inputs, input 9 is
                    // bit 1 of byte 4.
                    pakietdec[i] = (pakietodp[3 + i / 8] >> (i % 8)) & 1;
                    wartosci[i] = (short)pakietdec[i];
                }
            }


                #endregion

            return wiadomosc;
        }


        /// <summary>
        /// Metoda wysyłająca żądanie odczytu, używając funkcja odczytu numer 0x03
        /// </summary>
        /// <param name="device">Urządzenie slave.</param>
        /// <param name="adrespoczatkowy">Adres rejestru z którego chcemy odczytać wartość.</param>
        /// <param name="ilosc">Ilość rejestów do odczytu.</param>
        /// <returns></returns>
        public string WyslijFn3(Device device, ushort adrespoczatkowy, ushort ilosc)
        {
            Plik plik = new Plik();
            // Returns the first register as signed decimal text, or "error_modbus" when the port
            // is closed, the reply fails its CRC or an exception is caught.
            string odebranaramka = "error_modbus";

            byte[] noweDane = new byte[8];
            // The expected reply is address, function, byte count, two bytes per register and two
            // CRC bytes, so 3 registers need 11 bytes.
            byte[] pakietodp = new byte[5 + 2 * ilosc];
            int[] pakietdec = new int[pakietodp.Length];


            #region FN3
            BudujWiadomosc((byte)device.getId(), 0x03, adrespoczatkowy, ilosc, ref noweDane);
            var timeout = 400;

            //Wysyłanie i pobranie danych
            try
            {
                if (sp.IsOpen)
                {
                    // Drops stale bytes from an earlier late or partial reply, so they cannot be
                    // read as the start of this one.
                    sp.DiscardInBuffer();
                    sp.Write(noweDane, 0, noweDane.Length);
                    // Waits 400 ms before the one Read and 1000 ms after it, so each successful
                    // call takes at least 1.4 s and spaces out the polling.
                    Thread.Sleep(timeout);
                    sp.Read(pakietodp, 0, pakietodp.Length);
                    Thread.Sleep(1000);

                    string dane = "";
                    string dane1 = "";
                    for (int i = 0; i < noweDane.Length; i++)
                    {
                        dane1 = dane1 + "." + noweDane[i];
                    }
                    for (int i = 0; i < pakietodp.Length; i++)
                    {
                        dane = dane + "." + pakietodp[i];
                    }
                    int j = 0;
                    if (SprawdzOdpowiedz(pakietodp))
                    {
                        string dane2 = "";
                        for (int i = 0; i < pakietodp.Length; i++)
                        {
                            dane2 = dane2 + "." + pakietodp[i];
                        }
                        // Each pair from byte 3 on becomes one signed value, the final CRC pair
                        // included. With 3 registers and 11 bytes this fills pakietdec[0] to [3],
                        // and only pakietdec[0] is used below.
                        for (int i = 3; i < pakietodp.Length - 1; i+=2)
                        {
                            pakietdec[j] = HexToBit(pakietodp, i, i + 1);
                            j++;
                        }



                         odebranaramka = pakietdec[0].ToString();
                         // The first register's bytes, high then low, are decoded as flags chosen
                         // by the start address. For an address that readBitValue does not list,
                         // the device is unchanged but is still sent to the repository.
                         readBitValue(pakietodp[3], pakietodp[4], device, adrespoczatkowy);
                        // A read at 0x0800 also decodes the next two registers as 0x0801 and
                        // 0x0802. Because bytes 5 to 8 are indexed, it needs ilosc of at least 3.
                        if (adrespoczatkowy == 0x0800)
                        {
                                readBitValue(pakietodp[5], pakietodp[6], device, 2049);
                            readBitValue(pakietodp[7], pakietodp[8], device, 2050);
                        }
                           if(adrespoczatkowy == 0x041F)
                        {
                            // For type 3 devices, the low bytes of the first two registers from
                            // 0x041F are stored as AuxD1 and AuxD2, which needs ilosc of at least
                            // 2. readBitValue at 0x0014 compares them with 4 to decide which door
                            // alarm flag is set, so this read must come first.
                            if(device.getTyp()==0x03)
                            {
                                device.setAuxD1(pakietodp[4]);
                                device.setAuxD2(pakietodp[6]);
                                DeviceRepository.updateDeviceList(device);
                            }
                        }
                        // A valid reply resets the failure counter, while a bad CRC below or a
                        // timeout adds one.
                        device.setErrorStep(0);


                    }
                    else
                    {
                        Console.WriteLine("Niepoprawna odpowiedź!!!! WyslijFn3 ");
                        int step = device.getErrorStep();
                        step+=1;
                        device.setErrorStep(step);
                        Console.WriteLine("setErrorStep: " + step + " adress = " + adrespoczatkowy);
                    }

                }
                else
                {
                    Console.WriteLine("COM zamknięty");
                }
               
            }

            catch (System.IO.IOException ex) { DeviceRepository deviceD = new DeviceRepository(); deviceD.connection(); Console.WriteLine("Blad czytania: " + ex.Message); }
            catch (System.InvalidOperationException ex) { plik.nadpiszPlik("Wyjątek: " + ex.Message); Console.WriteLine("Blad czytania: " + ex.Message); }
            catch (TimeoutException) 
            { 
                // Here only timeouts and bad CRCs raise ErrorStep. An IOException calls connection
                // on a new DeviceRepository, and an InvalidOperationException message goes to
                // Plik.nadpiszPlik; neither changes the counter. A timeout also adds a one-second
                // pause.
                int step = device.getErrorStep();
                step+=1;
                device.setErrorStep(step);
                Console.WriteLine("setErrorStep: " + step);
                Thread.Sleep(1000);
            }


            string dane3 = "";
            for (int i = 0; i < noweDane.Length; i++)
            {
                dane3 = dane3 + "." + noweDane[i];
            }
            Console.WriteLine("Wysłana: " + dane3 + " OdebranaRamka: " + odebranaramka);
            // Every path that reaches this line pushes the device to the repository, whether the
            // reply was valid or not, so the error count is saved too.
            DeviceRepository.updateDeviceList(device);
            #endregion
            

            return odebranaramka;
        }



        public Device identyfiDevice(Device device)
        {
            Plik plik = new Plik();
            // Sends a function 0x42 request and reads a 23-byte reply of nine registers. From it,
            // it sets the device type, the temperatures, the set points and the status flags, then
            // returns the same Device object after updating it and the repository.
            string odebranaramka = null;
            string odczytanawartosc = "error_modbus";

            // The request is seven bytes: id, 0x42, 0x09, 0, 0 and the CRC, so TworzCRC covers the
            // first five.
            byte[] noweDane = new byte[7];
            byte[] pakietodp = new byte[23];
            int[] pakietdec = new int[pakietodp.Length];


            #region FN3

            noweDane[0] = (byte)device.getId();
            noweDane[1] = 0x42;
            noweDane[2] = 0x09;
            noweDane[3] = 0x00;
            noweDane[4] = 0x00;

            byte[] CRC = new byte[2];
            TworzCRC(noweDane, ref CRC);

            noweDane[noweDane.Length - 2] = CRC[0];
            noweDane[noweDane.Length - 1] = CRC[1];
            var timeout = 400;

            //Wysyłanie i pobranie danych
            try
            {
                
                if (sp.IsOpen)
                {
                    // Both buffers are cleared and the line stays idle for 400 ms before the
                    // write, then 400 ms more before the single 23-byte Read.
                    sp.DiscardInBuffer();
                    sp.DiscardOutBuffer();
                    
                    Thread.Sleep(timeout);
                    sp.Write(noweDane, 0, noweDane.Length);
                    Thread.Sleep(timeout);
                    sp.Read(pakietodp, 0, pakietodp.Length);
                    Thread.Sleep(100);
                    string dane = "";
                    string dane1 = "";
                    for (int i = 0; i < noweDane.Length; i++)
                    {
                        dane1 = dane1 + "." + noweDane[i];
                    }
                    for (int i = 0; i < pakietodp.Length; i++)
                    {
                        dane = dane + "." + pakietodp[i];
                    }

                    Console.WriteLine("Wysłana: " + dane1 + " Odebrana: " + dane);
                    int j = 0;
                    if (SprawdzOdpowiedz(pakietodp))
                    {
                        string dane2 = "";
                        for (int i = 0; i < pakietodp.Length; i++)
                        {
                            dane2 = dane2 + "." + pakietodp[i];
                        }
                        // Register k sits in bytes 3+2k and 4+2k. The nine registers are pakietdec[0]
                        // to [8], and the last pair (21, 22) is the CRC, read as a tenth value.
                        for (int i = 3; i < pakietodp.Length - 1; i += 2)
                        {
                            pakietdec[j] = HexToBit(pakietodp, i, i + 1);
                            j++;
                        }

                        // The first register selects the layout. Type 1 and type 2 use different
                        // registers for set points and status, and type 3 has a layout of its own.
                        device.setTyp(pakietdec[0]);
                        // Temperatures arrive in tenths and in signed form, so a register of
                        // 0xFF38 becomes -200 and then -20.0.
                        device.setTemp1(Convert.ToDouble(pakietdec[1])/10);
                        device.setTemp2(Convert.ToDouble(pakietdec[2])/10);
                        // Every type other than 3, not only types 1 and 2, gets the final 0x0A00
                        // status decode; type 3 takes the branch below instead.
                        if(pakietdec[0]!=0x03)
                        {
                            if(pakietdec[0]==0x01)
                            {
                                // For type 1 the defrost temperature comes from the same register
                                // as Temp2.
                                device.setDefrostTemperature(Convert.ToDouble(pakietdec[2]) / 10);
                                // Setpoints are in tenths too: 45 becomes 4.5.
                                device.setOnTempCoolingMode(Convert.ToDouble(pakietdec[3]) / 10);
                                device.setOffTempCoolingMode(Convert.ToDouble(pakietdec[4]) / 10);
                                device.setOnTempHeatingMode(Convert.ToDouble(pakietdec[5]) / 10);
                                device.setOffTempHeatingMode(Convert.ToDouble(pakietdec[6]) / 10);
                                // Register 7 (bytes 17 and 18) holds the 0x0802 flags on type 1
                                // and the 0x004B flags on type 2. The 0x004B decode can replace
                                // Temp1 or Temp2 with 999 or 998 when a probe flag is set,
                                // overriding the values set above.
                                device = readBitValue(pakietodp[17], pakietodp[18], device, 0x0802);
                            }
                            if(pakietdec[0]==0x02)
                            {
                                device.setSettingTemp(Convert.ToDouble(pakietdec[3]) / 10);
                                device.setHysteresis(Convert.ToDouble(pakietdec[4]) / 10);
                                device = readBitValue(pakietodp[17], pakietodp[18], device, 0x004B);
                            }
                            
                            // Register 8 is decoded after setTyp, because case 0x0A00 picks its
                            // bit layout from getTyp.
                            device = readBitValue(pakietodp[19], pakietodp[20], device, 0x0A00);
                            
                        }
                        else
                        {
                            
                            device.setOnTempCoolingMode(Convert.ToDouble(pakietdec[3]) / 10);
                            device.setOffTempCoolingMode(Convert.ToDouble(pakietdec[4]) / 10);
                            // Type 3 reads register 6 as the 0x0014 alarm word and register 7 as
                            // the 0x0015 fan and cooling word. The 0x0014 case uses AuxD1 and
                            // AuxD2, which WyslijFn3 sets from register 0x041F.
                            device = readBitValue(pakietodp[15], pakietodp[16], device, 0x0014);
                            device = readBitValue(pakietodp[17], pakietodp[18], device, 0x0015);
                            device.setTyp(0x03);

                        }

                        device.setErrorStep(0);
                        // Online is only ever set true here, never false. A timeout or a closed
                        // port raises ErrorStep, while a reply that fails its CRC changes neither.
                        device.setOnline(true);
                        odebranaramka = "Czas: " + DateTime.Now.ToLongTimeString() + "     " + odebranaramka + "      <- wysłana | odebrana ->       " + dane2 + " Odczytana wartość: " + odczytanawartosc;
                    }
                }
                else 
                {
                    // With the port closed, the attempt counts as a failure and no request is
                    // sent. The port is then reopened with its last settings, ready for the next
                    // call.
                    int step = device.getErrorStep();
                    step++;
                    device.setErrorStep(step);
                    sp.Open();
                }
            }

            catch (System.IO.IOException ex) { DeviceRepository deviceD = new DeviceRepository(); deviceD.connection(); Console.WriteLine("Blad czytania: " + ex.Message); }
            catch (System.InvalidOperationException ex) { plik.nadpiszPlik("Wyjątek: " + ex.Message); Console.WriteLine("Blad czytania: " + ex.Message); }
            catch (TimeoutException ex)
            {
                // A timeout only raises ErrorStep; unlike WyslijFn3, there is no extra pause.
                int step = device.getErrorStep();
                step++;
                device.setErrorStep(step);
                Console.WriteLine("setErrorStep: " + step);
                Console.WriteLine("Blad czytania: " + ex.Message);
            }


            #endregion
            DeviceRepository.updateDeviceList(device);
            return device;
        }


        public double[] readMultiRegister(Device device, ushort adrespoczatkowy, ushort ilosc)
        {
            Plik plik = new Plik();
            string odebranaramka = "error_modbus";

            byte[] noweDane = new byte[8];
            byte[] pakietodp = new byte[5 + 2 * ilosc];
            // Returns one double per byte pair from byte 3 on, in signed form and including the
            // CRC pair, with the rest of the array at zero. With ilosc 2 the 9-entry array holds
            // the registers in [0] and [1] and the CRC pair in [2]. On any failure every entry is
            // zero.
            double[] pakietdec = new double[pakietodp.Length];


            #region FN3
            BudujWiadomosc((byte)device.getId(), 0x03, adrespoczatkowy, ilosc, ref noweDane);
            var timeout = 400;

            //Wysyłanie i pobranie danych
            try
            {
                if (sp.IsOpen)
                {
                    sp.DiscardInBuffer();
                    sp.Write(noweDane, 0, noweDane.Length);
                    Console.WriteLine("Próba wysłania...");
                    Thread.Sleep(timeout);
                    sp.Read(pakietodp, 0, pakietodp.Length);
                    // Pauses 400 ms before the read and 1.6 s after it.
                    Thread.Sleep(1600);
                    string dane = "";
                    string dane1 = "";
                    for (int i = 0; i < noweDane.Length; i++)
                    {
                        dane1 = dane1 + "." + noweDane[i];
                    }
                    for (int i = 0; i < pakietodp.Length; i++)
                    {
                        dane = dane + "." + pakietodp[i];
                    }

                    Console.WriteLine("Wysłana: " + dane1 + " Odebrana: " + dane);

                    int j = 0;
                    if (SprawdzOdpowiedz(pakietodp))
                    {
                        string dane2 = "";
                        for (int i = 0; i < pakietodp.Length; i++)
                        {
                            dane2 = dane2 + "." + pakietodp[i];
                        }
                        for (int i = 3; i < pakietodp.Length - 1; i += 2)
                        {
                            pakietdec[j] = HexToBit(pakietodp, i, i + 1);
                            j++;
                        }

                        odebranaramka = pakietdec[0].ToString();
                        // Only the first register is decoded as flags, by start address; there are
                        // no follow-on registers and no AuxD handling as in WyslijFn3.
                        readBitValue(pakietodp[3], pakietodp[4], device, adrespoczatkowy);
                        device.setErrorStep(0);

                    }
                    else
                    {
                        // A bad CRC is only logged here and does not raise ErrorStep.
                        Console.WriteLine("Niepoprawna odpowiedź!!!! readMultiRegister");
                    }
                }
                else
                {
                    Console.WriteLine("COM zamknięty");
                    // A closed port counts as a failure, but the port is not reopened here.
                    int step = device.getErrorStep();
                    step++;
                    device.setErrorStep(step);
                }
                
            }

            catch (System.IO.IOException ex) { DeviceRepository deviceD = new DeviceRepository(); deviceD.connection(); Console.WriteLine("Blad czytania: " + ex.Message); }
            catch (System.InvalidOperationException ex) { plik.nadpiszPlik("Wyjątek: " + ex.Message); Console.WriteLine("Blad czytania: " + ex.Message); }
            catch (TimeoutException ex)
            { 
                int step = device.getErrorStep();
                step++;
                device.setErrorStep(step);
                Console.WriteLine("setErrorStep: " + step + " adress = " + adrespoczatkowy + " wyjatek: "+ex.Message);
            }
            Console.WriteLine("OdebranaRamka: " + odebranaramka);


            #endregion
            DeviceRepository.updateDeviceList(device);
            return pakietdec;
        }



        public string scanPort(byte id , ushort adrespoczatkowy, ushort ilosc)
        {
            // Probes one slave address with the same 0x42 request as identyfiDevice, using a short
            // 170 ms wait, and returns the first reply byte in decimal without checking the CRC.
            string odebranaramka = "error_modbus";
            byte[] noweDane = new byte[7];
            byte[] pakietodp = new byte[23];
            int[] pakietdec = new int[pakietodp.Length];


            noweDane[0] = id;
            noweDane[1] = 0x42;
            noweDane[2] = 0x09;
            noweDane[3] = 0x00;
            noweDane[4] = 0x00;

            byte[] CRC = new byte[2];
            TworzCRC(noweDane, ref CRC);

            noweDane[noweDane.Length - 2] = CRC[0];
            noweDane[noweDane.Length - 1] = CRC[1];
            // With a closed port nothing is sent and byte 0 is still zero, so the result is "0". A
            // slave that does not answer makes Read time out, which gives "error_modbus".
            var timeout = 170;


            //Wysyłanie i pobranie danych
            try
            {
                if (sp.IsOpen)
                {
                    sp.Write(noweDane, 0, noweDane.Length);
                    Thread.Sleep(timeout);
                    sp.Read(pakietodp, 0, pakietodp.Length);
                    Thread.Sleep(60); 
                }
                odebranaramka = Convert.ToString(pakietodp[0]);
            }

            catch (System.IO.IOException ex) { Console.WriteLine("IOException: " + ex.Message);}
            catch (System.InvalidOperationException ex) { Console.WriteLine("InvalidOperationException: " + ex.Message); }
            catch (TimeoutException)
            {
                return odebranaramka;
            }

            return odebranaramka;

        }



            /// <summary>
            /// Metoda wysyłająca żądanie odczytu, używając funkcja odczytu numer 0x04
            /// </summary>
            /// <param name="adres">Adres slave.</param>
            /// <param name="adrespoczatkowy">Adres rejestru z którego chcemy odczytać wartość.</param>
            /// <param name="ilosc">Ilość rejestów do odczytu.</param>
            /// <param name="wartosci">Tablica przechowywująca odczytane informacje.</param>
            /// <returns></returns>
            public string WyslijFn4(byte adres, ushort adrespoczatkowy, ushort ilosc, ref short[] wartosci)
        {
            string wiadomosc = null;
            string odebranaramka = "";

            byte[] noweDane = new byte[8];
            byte[] pakietodp = new byte[5 + 2 * ilosc];
            // pakietdec has room for half the reply bytes, which is more than the ilosc values
            // written into it.
            int[] pakietdec = new int[pakietodp.Length/2];


            #region FN4
            wiadomosc = BudujWiadomosc(adres, 0x04, adrespoczatkowy, ilosc, ref noweDane);           

            //Wysyłanie i pobranie danych
            try
            {
                sp.Write(noweDane, 0, noweDane.Length);
                Thread.Sleep(100);
                sp.Read(pakietodp, 0, pakietodp.Length);
                for (int i = 0; i < pakietodp.Length; i++)
                {
                    odebranaramka = odebranaramka+pakietodp[i].ToString()+" . ";
                }
            }

            catch (Exception ex) { MessageBox.Show("Blad czytania: " + ex.Message); }

            int j = 0;
            //Wypełnienie zmiennych przesłanymi danymi
            if (SprawdzOdpowiedz(pakietodp))
            {
                wartosci = new short[ilosc];
                // The loop stops before the CRC pair, so exactly ilosc signed values are stored.
                // With ilosc 2 and a 9-byte reply it reads bytes 3 and 4, then 5 and 6.
                for (int i = 3; i < pakietodp.Length - 2; i += 2)
                {
                    pakietdec[j] = HexToBit(pakietodp, i, i + 1);
                    wartosci[j] = (short)pakietdec[j];
                    j++;
                }
            }

            #endregion

            return wiadomosc;
        }
        /// <summary>
        /// Metoda wysyłająca żądanie zapisu, używając funkcja zapisu numer 0x05
        /// </summary>
        /// <param name="adres">Adres slave.</param>
        /// <param name="adresrejestru">Adres rejestru do zapisu.</param>
        /// <param name="wartosc">Wartość do zapisania.</param>
        /// <returns></returns>
        public string WyslijFn5(byte adres, ushort adresrejestru, short wartosc)
        {
            string wiadomosc = null;
            string odebranaramka = "";

            byte[] noweDane = new byte[8];
            byte[] pakietodp = new byte[8];


            #region FN5
            // Function 0x05 writes one coil; wartosc goes big-endian into bytes 4 and 5 as the
            // value word.
            wiadomosc = BudujWiadomosc(adres, 0x05, adresrejestru, wartosc, ref noweDane);

            //Wysyłanie i pobranie danych
            try
            {
                sp.Write(noweDane, 0, noweDane.Length);
                Thread.Sleep(100);
                // The 8-byte reply is read byte by byte through OdbierzOdp, so a short reply ends
                // in a TimeoutException, which the message box reports.
                OdbierzOdp(ref pakietodp);
                Thread.Sleep(100);
                for (int i = 0; i < pakietodp.Length; i++)
                {
                    odebranaramka = odebranaramka + pakietodp[i].ToString() + " . ";
                }
            }

            catch (Exception ex) { MessageBox.Show("Blad zapisu: " + ex.Message); }

            #endregion

            return wiadomosc;
        }

        /// <summary>
        /// Writes one register and sets the device online if at least the read completed without a
        /// timeout or port error. odebranaramka only changes after a successful read, which is what
        /// the online test relies on.
        /// </summary>
        public string WyslijFn6(Device device, ushort adresrejestru, short wartosc)
        {
            string wiadomosc = null;
            string odebranaramka = "error_modbus";
            byte[] noweDane = new byte[8];
            byte[] pakietodp = new byte[8];

            #region FN6
            // A negative value is sent in two's complement, so -1 goes out as 0xFF, 0xFF.
            wiadomosc = BudujWiadomosc((byte)device.getId(), 0x06, adresrejestru, wartosc, ref noweDane);

            //Wysyłanie i pobranie danych
            try
            {
                sp.Write(noweDane, 0, noweDane.Length);
                // Waits 400 ms before the 8-byte Read and 1.5 s after it.
                Thread.Sleep(400);
                sp.Read(pakietodp, 0, pakietodp.Length);
                Thread.Sleep(1500);
                string dane = "";
                string dane1 = "";
                // noweDane and pakietodp are both eight bytes, so one loop logs both of them.
                for (int i = 0; i < pakietodp.Length; i++)
                {
                    dane1 = dane1 + "." + noweDane[i];
                    dane = dane + "." + pakietodp[i];
                }
                Console.WriteLine("Wysłana: " + dane1 + " Odebrana: " + dane);
                for (int i = 0; i < pakietodp.Length; i++)
                {
                    // The reply bytes are appended after the "error_modbus" start. After a
                    // completed read the text therefore differs from that marker, even if every
                    // byte is zero.
                    odebranaramka = odebranaramka + pakietodp[i].ToString() + " . ";
                }
            }
            catch (Exception ex) when (ex is TimeoutException || ex is InvalidOperationException || ex is System.IO.IOException)
            {
                // Only timeout, invalid-operation and I/O errors are caught; any other exception
                // leaves the method before the device is updated.
                device.setOnline(false);
                DeviceRepository.updateDeviceList(device);
            }
            if (odebranaramka == "error_modbus")
            {
                device.setOnline(false);
            }
            else
            {
                device.setOnline(true);
            }
            DeviceRepository.updateDeviceList(device);
            #endregion

            return wiadomosc;
        }

        /// <summary>
        /// Turns a register's two bytes into Device flags, choosing the bit layout by register
        /// address. It returns the same Device after sending it to DeviceRepository.
        /// </summary>
        public Device readBitValue(byte param1, byte param2, Device device, ushort adres)
        {
            try
            {
                // Each byte becomes 16 binary digits, so indices 0 to 7 are always "0" and index 8
                // + k holds bit 7 - k. For 0x05 the text is 0000000000000101, giving p2[15] = 1,
                // p2[14] = 0 and p2[13] = 1. p1 is the high byte, so p1[15] is register bit 8 and
                // p2[15] is register bit 0.
                string param1s = Convert.ToString(param1, 2).PadLeft(16, '0');
                string param2s = Convert.ToString(param2, 2).PadLeft(16, '0');
                List<string> list = new List<string>();
                for (int i = 0; i < param1s.Length; i++)
                {
                    list.Add(param1s.Substring(i, 1));
                }
                var p1 = list.ToArray();
                List<string> list2 = new List<string>();
                for (int i = 0; i < param2s.Length; i++)
                {
                    list2.Add(param2s.Substring(i, 1));
                }
                var p2 = list2.ToArray();


                // For an address with no case, the device is unchanged but is still sent to the
                // repository.
                switch (adres)
                {
                    case 0x0014:
                        device.setNormalExternalAlarm(Convert.ToInt32(p2[8]));
                        device.setDoorOpenAlarm(Convert.ToInt32(p2[9]));
                        device.Alarm.setAlarm1(Convert.ToInt32(p2[11]));
                        device.Alarm.setAlarm2(Convert.ToInt32(p2[10]));
                        device.setDisconnectedP2(Convert.ToInt32(p2[12]));
                        device.setDisconnectedP1(Convert.ToInt32(p2[14]));
                        device.setCompactP2(Convert.ToInt32(p2[13]));
                        device.setCompactP1(Convert.ToInt32(p2[15]));
                        device.setEmergencyExternalAlarm(Convert.ToInt32(p1[15]));
                        device.setCompressorAlarm(Convert.ToInt32(p1[14]));

                        // Alarm3 and Alarm5 take register bits 15 and 10 only while Alarm1 is set,
                        // and Alarm4 and Alarm6 take the same bits while Alarm2 is set. When both
                        // are clear, all four and the alarm relay are cleared.
                        if (device.Alarm.getAlarm1() == 1)
                        {
                            device.Alarm.setAlarm3(Convert.ToInt32(p1[8]));
                            device.Alarm.setAlarm5(Convert.ToInt32(p1[13]));
                            device.setAlarmRelay(1);
                        }

                        if (device.Alarm.getAlarm2() == 1)
                        {
                            device.Alarm.setAlarm4(Convert.ToInt32(p1[8]));
                            device.Alarm.setAlarm6(Convert.ToInt32(p1[13]));
                            device.setAlarmRelay(1);
                        }
                        if (device.Alarm.getAlarm1() == 1 || device.Alarm.getAlarm2() == 1)
                        {
                            device.setAlarmRelay(1);
                        }
                        else
                        {
                            device.setAlarmRelay(0);
                            device.Alarm.setAlarm3(0);
                            device.Alarm.setAlarm4(0);
                            device.Alarm.setAlarm5(0);
                            device.Alarm.setAlarm6(0);
                        }
                        // The door alarm goes to DoorOpenAlarm1 or DoorOpenAlarm2 only for the aux
                        // input whose AuxD value is 4, as stored by WyslijFn3. If neither is 4,
                        // both keep their earlier values.
                        if (device.getDoorOpenAlarm() == 1)
                        {
                            if(device.getAuxD1()==4)
                            {
                                device.setDoorOpenAlarm1(1);
                            }
                            if(device.getAuxD2()==4)
                            {
                                device.setDoorOpenAlarm2(1);
                            }
                            
                        }
                        else
                        {
                            device.setDoorOpenAlarm1(0);
                            device.setDoorOpenAlarm2(0);
                        }
                        break;
                    case 0x0015:
                        // Fan is register bit 2 and CoolingOn is bit 0.
                        device.setFan(Convert.ToInt32(p2[13]));
                        device.setCoolingOn(Convert.ToInt32(p2[15]));

                        break;

                    case 0x0049:
                        // Uses bits 0 to 4 of the low byte, from p2[15] up to p2[11].
                        device.setCompressorDelay(Convert.ToInt32(p2[15]));
                        device.setDefrosting(Convert.ToInt32(p2[14]));
                        device.setFansRelay(Convert.ToInt32(p2[13]));
                        device.setColdRoomLightRelay(Convert.ToInt32(p2[12]));
                        device.setAlarmRelay(Convert.ToInt32(p2[11]));
                        break;

                    case 0x004B:
                        device.setCompactP1(Convert.ToInt32(p2[15]));
                        device.setDisconnectedP1(Convert.ToInt32(p2[14]));
                        device.setCompactP2(Convert.ToInt32(p2[13]));
                        device.setDisconnectedP2(Convert.ToInt32(p2[12]));
                        device.Alarm.Alarm1= Convert.ToInt32(p2[11]);
                        device.Alarm.Alarm2 = Convert.ToInt32(p2[10]);
                        device.setDoorOpenAlarm1(Convert.ToInt32(p2[9]));
                        device.Alarm.Alarm5 = Convert.ToInt32(p2[8]);

                        device.Alarm.Alarm3 = Convert.ToInt32(p1[14]);
                        device.Alarm.Alarm6 = Convert.ToInt32(p1[15]);
                        device.Alarm.Alarm4 = Convert.ToInt32(p1[13]);


                        // The alarm relay follows the OR of the six alarms and door alarm 1. The
                        // probe checks below run after it, so they can still force it to 1.
                        if (device.Alarm.getAlarm1() == 1 || device.Alarm.getAlarm2() == 1 || device.Alarm.getAlarm3() == 1 || device.Alarm.getAlarm4() == 1 || device.Alarm.getAlarm5() == 1 || device.Alarm.getAlarm6() == 1 || device.getDoorOpenAlarm1() == 1)
                        {
                            device.setAlarmRelay(1);
                        }
                        else
                        { device.setAlarmRelay(0); }

                        // A set probe flag replaces the temperature with 999 (0x03E7) for compact
                        // or 998 (0x03E6) for disconnected and raises the alarm relay.
                        if (device.getCompactP1() == 1)
                        {
                            device.setTemp1(0x03E7);
                            device.setAlarmRelay(1);
                            device.setCompressorRelay(0);
                        }
                        if (device.getDisconnectedP1() == 1)
                        {
                            device.setTemp1(0x03E6);
                            device.setAlarmRelay(1);
                            device.setCompressorRelay(0);
                        }
                        if (device.getCompactP2() == 1)
                        {
                            device.setTemp2(0x03E7);
                            device.setAlarmRelay(1);
                            device.setCompressorRelay(0);
                        }
                        if (device.getDisconnectedP2() == 1)
                        {
                            device.setTemp2(0x03E6);
                            device.setAlarmRelay(1);
                        }

                        break;
                    case 0x0800:
                        // Bits 0 to 2 are the compressor, heating wire and fan relays.
                        device.setCompressorRelay(Convert.ToInt32(p2[15]));
                        device.setHeatingWireRealy(Convert.ToInt32(p2[14]));
                        device.setFansRelay(Convert.ToInt32(p2[13]));
                        break;
                    case 0x0801:
                        device.setDoorOpenAlarm1(Convert.ToInt32(p2[15]));
                        device.setDoorOpenAlarm2(Convert.ToInt32(p2[14]));
                        device.setFansRelay(Convert.ToInt32(p2[13]));
                        break;
                    case 0x0802:
                        // Here the alarm relay follows only the two probe errors; Alarm1, Alarm2
                        // and the other alarm bits are stored but do not raise it.
                        device.setErrorT1(Convert.ToInt32(p2[15]));
                        device.setErrorT2(Convert.ToInt32(p2[14]));
                        device.Alarm.Alarm1= Convert.ToInt32(p2[13]);
                        device.Alarm.Alarm2 = Convert.ToInt32(p2[12]);
                        device.setNormalExternalAlarm(Convert.ToInt32(p2[10]));
                        device.setEmergencyExternalAlarm(Convert.ToInt32(p2[9]));
                        device.setCompressorAlarm(Convert.ToInt32(p2[8]));
                        device.setDoorOpenAlarm(Convert.ToInt32(p1[15]));
                        if (device.getErrorT1() == 1 || device.getErrorT2() == 1)
                        {
                            device.setAlarmRelay(1);
                        }
                        else
                        {
                            device.setAlarmRelay(0);
                        }
                        break;
                    case 0x0A00:
                        // The layout depends on getTyp, so the type must be set before this case
                        // runs, as identyfiDevice does. Other types get only the two overrides
                        // below.
                        if(device.getTyp()==0x02)
                        {
                            device.setCompressorRelay(Convert.ToInt32(p2[15]));
                            device.setColdRoomLightRelay(Convert.ToInt32(p2[12]));
                            device.setFan(Convert.ToInt32(p2[13]));
                            device.setCompressorDelay(Convert.ToInt32(p2[14]));
                        }

                        if(device.getTyp()==0x01)
                        {
                            device.setHeatingMode(Convert.ToInt32(p2[11]));
                            device.setFan(Convert.ToInt32(p2[12]));
                            device.setHeatingOn(Convert.ToInt32(p2[13]));
                            device.setCoolingOn(Convert.ToInt32(p2[14]));
                        }

                        // These overrides use whatever CompressorDelay and HeatingMode hold, from
                        // this read or an earlier one: a compressor delay forces the compressor
                        // relay off, and heating mode forces cooling off.
                        if(device.getCompressorDelay()==1)
                        {
                            device.setCompressorRelay(0);
                        }
                        if (device.getHeatingMode() == 1)
                        {
                            device.setCoolingOn(0);
                        }

                        break;
                }
                DeviceRepository.updateDeviceList(device);
            }
            catch(Exception ex)
            {
                // Any exception is logged and skips the repository update, and the device is still
                // returned.
                Console.WriteLine("readBitValue wyjatek: " + ex.Message);
            }
            return device;
        }
    }
}
