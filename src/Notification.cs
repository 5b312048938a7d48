/*
 * Keeps the notification list view and Cloud.ListMsg holding the same items, newest first, and
 * logs each new message through Plik. The constructor publishes the view in a static field, so
 * both static methods need a Notification to have been constructed first.
 */
namespace Belsavia {
    using FontAwesome.WPF;
    using MahApps.Metro.Controls;
    using MahApps.Metro.Controls.Dialogs;
    using System;
    using System.Runtime.InteropServices.ComTypes;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Media3D;
    using Belsavia;
    /// <summary>
    /// Logika interakcji dla klasy Notification.xaml
    /// </summary>
    public partial class Notification : System.Windows.Controls.UserControl
    {
        public static System.Windows.Controls.ListView ListMsg;
        public Notification()
        {
            InitializeComponent();
            Notification.ListMsg = ListViewNotification;
        }

        public static void refreshList()
        {
            Notification.ListMsg.Items.Clear();
    
            // Copies by position, so the view ends up in the same order as Cloud.ListMsg.
            for (int i = 0; i < Cloud.ListMsg.Items.Count; i++)
            {
                Notification.ListMsg.Items.Insert(i, Cloud.ListMsg.Items.GetItemAt(i));
            }
            
        }

        public static void addMsgToList(string time, string name, string message)
        {
            System.Windows.Controls.ListView tempLis = new System.Windows.Controls.ListView();

            if (Notification.ListMsg.Items.Count > 0)
            {
                for (int i = 0; i < Notification.ListMsg.Items.Count; i++)
                {
                    tempLis.Items.Insert(i, Notification.ListMsg.Items.GetItemAt(i));
                }
            }

            tempLis.Items.Insert(0, new NotificationRow()
            {
                Time = time,
                Name = name,
                Message = message
            });

            Notification.ListMsg.Items.Clear();
            Cloud.ListMsg.Items.Clear();

            for (int i = 0; i < tempLis.Items.Count; i++)
            {
                // Keeps indexes 0 to 200, so at most 201 items: with 201 already present, the new
                // one at the front pushes the oldest, now at index 201, out of both lists.
                if (i <= 200)
                {
                    Notification.ListMsg.Items.Insert(i, tempLis.Items.GetItemAt(i));
                    // After the insert above, Count - 1 equals i, so Cloud.ListMsg gets the same
                    // item at the same index.
                    Cloud.ListMsg.Items.Insert(Notification.ListMsg.Items.Count - 1, tempLis.Items.GetItemAt(Notification.ListMsg.Items.Count - 1));
                }
            }

            Plik plik = new Plik();
            String date = "Czas: " + System.DateTime.Now.ToLongTimeString() + " Urządzenie " + name + "  " + message;
            plik.nadpiszPlik(date);
        }
    }
}
