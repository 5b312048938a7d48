/*
 * Turns device alarm log entries into rows for the notification list, pairing each entry's time
 * with the device name and a text for its alarm code.
 */
namespace Belsavia {
    using System.Collections.Generic;
    using System.Runtime.InteropServices.ComTypes;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Media.Media3D;
    using System.Data.SqlServerCe;
    using System.Collections.Generic;

    class NotificationRow
    {
        public string Time { get; set; }
        public string Message { get; set; }
        public string Name { get; set; }

        public string getMessage(int Alarm)
        {
            string ALarmText = "";
            // Codes 0 to 8 map to fixed texts; any other code gives an empty string.
            switch (Alarm)
            {
                case 0: ALarmText = "Offline"; break;
                case 1: ALarmText = "Online"; break;
                case 2: ALarmText = "Alarm górny"; break;
                case 3: ALarmText = "Alarm dolny"; break;
                case 4: ALarmText = "Drzwi otwarte"; break;
                case 5: ALarmText = "HACCPEmergencyHighAlarm"; break;
                case 6: ALarmText = "HACCPHighAlarm"; break;
                case 7: ALarmText = "HACCPEmergencyLowAlarm"; break;
                case 8: ALarmText = "HACCPLowAlarm"; break;
            }
            return ALarmText;
        }

        public List<NotificationRow> createList(List<Device> list)
        {
            List<NotificationRow> templist = new List<NotificationRow>();
            foreach (Device o in list)
            {
                // The alarm text and date come from the log entry, the name from the repository's
                // device with the same id.
                string ALarmText = this.getMessage(o.getAlarmReport());
                Device d = DeviceRepository.findProductById(o.getId());
                // Entries whose id is not found by DeviceRepository.findProductById are dropped
                // rather than shown unnamed.
                if (d != null)
                {
                    templist.Add(new NotificationRow()
                    {
                        Time = o.getDate().ToString(),
                        Name = d.getName() + " (" + o.getSerial() + ")",
                        Message = ALarmText
                    });
                }
            }
            return templist;
        }

        
    }
}
