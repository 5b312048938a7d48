/*
 * Builds the JSON bodies sent to the server and posts them over HTTP. convertToJson turns the
 * online devices into keyed product records and wraps their serialized list as a string inside an
 * outer Post object; check_new_produkt builds the keyed request for one device and records its
 * inputs in DeviceRepository.NewProdData. HTTP_POST sends a prepared byte body and returns the
 * response text.
 */
namespace Belsavia {
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Net;
    using System.Net.Mail;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;
    using System.Text;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Media.Media3D;
    using Belsavia;
    using System.Web.Script.Serialization;
    using System.Collections.Generic;
    using System.Text;
    using System.Net;
    using System.IO;
    using Belsavia.Communication;

    /// <summary>
    /// Besides holding the builders, the class is the shape of the outer JSON object; its
    /// properties become the top-level fields.
    /// </summary>
    class Post
    {

        public string skey { get; set; }
        public int belsavia { get; set; }
        public string produkty { get; set; }
        public string phone_mac { get; set; }
        public string phone_model { get; set; }
        public string Latitude { get; set; }
        public string Longitude { get; set; }

        public string convertToJson(List<Device> DeviceList, string skey)
        {
            List<Produkty> produkty = new List<Produkty>();
            foreach(Device d in DeviceList)
            {
                long time = DeviceRepository.UnixSystemTimeSec(DateTime.Now);
                // The current Unix seconds are shifted by a fixed offset; the same shifted value
                // goes into the key input and the record's time field.
                time = time - 4343 + 234324;
                String time_ = time.ToString();
                KeyGenerator keyg = new KeyGenerator();
                // The key input concatenates the device key, serial, shifted time and a fixed
                // salt, in that order; changing the order changes every key.
                string keyg_skey = keyg.get_skey(d.getSkey() + d.getSerial() + time_ + "SKEY_SALT_PLACEHOLDER");
                System.Console.WriteLine("Serial: "+ d.getSerial());

                int typ_ = 50;
                // Type codes 1, 2 and 3 map to 51, 50 and 52; any other code keeps the default 50.
                switch (d.getTyp())
                {
                    case 1: typ_ = 51; break;
                    case 2: typ_ = 50; break;
                    case 3: typ_ = 52; break;
                }

                int icon6 = 0;
                // icon6 is set when any of alarms 3 to 6 equals 1, and icon4 below when defrosting
                // or compressor delay equals 1.
                if(d.Alarm.getAlarm3() == 1 || d.Alarm.getAlarm4() == 1 || d.Alarm.getAlarm5() == 1 || d.Alarm.getAlarm6() == 1)
                {
                    icon6 = 1;
                }

                int icon4 = 0;
                if(d.getDefrosting() == 1 || d.getCompressorDelay() == 1)
                {
                    icon4 = 1;
                }
                
                // Only online devices are sent; an empty or all-offline list serializes as an
                // empty array.
                if(d.getOnline())
                {
                    produkty.Add(new Produkty() { typ = typ_, serial = d.getSerial(), temp = d.getTemp1(), status = d.getStatus(), skey = keyg_skey, icon1 = d.getCompressorRelay(), icon2 = d.getColdRoomLightRelay(), icon3 = d.getAlarmRelay(), icon4 = icon4, icon5 = d.getDoorOpenAlarm1(), icon6 = icon6, icon7 = d.getFan(), time = time });
                }
                              
            }

            var js = new JavaScriptSerializer();
            // The product list is serialized first and stored as a string, so the outer JSON
            // carries it as an escaped string rather than a nested array.
            var json = js.Serialize(produkty);

            var tempobj = new Post();
            tempobj.produkty = json;
            tempobj.belsavia = 1;
            tempobj.phone_mac = "0";
            tempobj.phone_model = "0";
            tempobj.Latitude = "0";
            tempobj.Longitude = "0";
            tempobj.skey = skey;
            string toJson = js.Serialize(tempobj);
            return toJson;
        }

        /// <summary>
        /// Sends the body as form-urlencoded with a 100-second timeout and reads the response as
        /// UTF-8 in 256-character chunks until the stream ends.
        /// </summary>
        public static string HTTP_POST(string Url, byte[] Data)
        {
            string Out = string.Empty;
            // Create runs before the try, so an exception it throws reaches the caller; failures
            // inside the try return whatever text was read so far, often empty, and only
            // WebException messages reach the console.
            System.Net.WebRequest req = System.Net.WebRequest.Create(Url);
            try
            {
                req.Method = "POST";
                req.Timeout = 100 * 1000;
                req.ContentType = "application/x-www-form-urlencoded";
                byte[] sentData = Data;
                req.ContentLength = sentData.Length;
                using (System.IO.Stream sendStream = req.GetRequestStream())
                {
                    // Send
                    sendStream.Write(sentData, 0, sentData.Length);
                    sendStream.Close();
                }

                using (System.IO.StreamReader sr = new System.IO.StreamReader(req.GetResponse().GetResponseStream(), System.Text.Encoding.UTF8))
                {
                    char[] raw = new char[256];
                    int recv = sr.Read(raw, 0, 256);
                    while (recv > 0)
                    {
                        string chr = new string(raw, 0, recv);
                        Out += chr;
                        recv = sr.Read(raw, 0, 256);
                    }
                }

            }
            catch (ArgumentException e1)
            {
                
            }
            catch (System.Net.WebException e)
            {
                System.Console.WriteLine("Błąd wysyłania POSTa: " + e.Message);
            }
            catch(Exception e2)
            {
                
            }
            return Out;

           
        }

        public String check_new_produkt(Device device)
        {
            long time = DeviceRepository.UnixSystemTimeSec(DateTime.Now);
            time = time - 4343 + 234324;
            string time_ = time.ToString();

            NewProdukt np = new NewProdukt();
            np.time = DeviceRepository.UnixSystemTimeSec(DateTime.Now).ToString();
            KeyGenerator keyg = new KeyGenerator();
            // This key uses the unshifted np.time and puts the salt before it, so its input
            // differs from the one in convertToJson.
            string keyg_skey = keyg.get_skey(device.getSkey() + device.getSerial() + "NEW_PRODUCT_SALT_PLACEHOLDER"+np.time);
            // Same type mapping as convertToJson, but an unknown type gives 0 here.
            int typ_ = 0;
            switch (device.getTyp())
            {
                case 1: typ_ = 51; break;
                case 2: typ_ = 50; break;
                case 3: typ_ = 52; break;
            }
            np.serial = device.getSerial();
            np.key = keyg_skey;
            np.typ = typ_;
            np.belsavia = 1;

            // Records the time, device key and serial in slots 0 to 2 of the shared
            // DeviceRepository.NewProdData, overwriting the previous request's values.
            DeviceRepository.NewProdData[0] = np.time;
            DeviceRepository.NewProdData[1] = device.getSkey();
            DeviceRepository.NewProdData[2] = device.getSerial();

            DataNewProdukt dnp = new DataNewProdukt();

            var js = new JavaScriptSerializer();
            var json = js.Serialize(np);

            // As with produkty, the request is serialized first and carried as a string in the mck
            // field of the outer object.
            dnp.mck = json;

            var js2 = new JavaScriptSerializer();
            return js2.Serialize(dnp);

        }
    }

    /// <summary>
    /// Record serialized once per device; properties not set in convertToJson, such as mac, temp2
    /// and battery, go out with their default values.
    /// </summary>
    class Produkty
    {
        public int typ { get; set; }
        public string mac { get; set; }
        public double temp { get; set; }
        public double temp2 { get; set; }
        public int battery { get; set; }
        public int rssi { get; set; }
        public bool alarm { get; set; }
        public bool battery_error { get; set; }
        public string serial { get; set; }
        public int status { get; set; }
        public string skey { get; set; }

        public long time { get; set; }

        public int icon1 { get; set; }
        public int icon2 { get; set; }
        public int icon3 { get; set; }
         public int icon4 { get; set; }
         public int icon5 { get; set; } 
         public int icon6 { get; set; }
         public int icon7 { get; set; }

    }
    
}
