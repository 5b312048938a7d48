/*
 * Turns a device's current flags into notifications, a status code and a status text. checkAlarm
 * first resets the status to 0 and the text to Online. It then walks a fixed sequence of condition
 * blocks, each tied to a timestamp kept in device.Alarm. An active block posts a message to
 * Notification and calls setAlarmPost(true) only when its stored timestamp is at least 90 seconds
 * old, and then it refreshes that timestamp. Later blocks overwrite the status and the text, so
 * the last active block in source order decides what the device's list row shows.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlServerCe;
using System.Windows;
using System.Windows.Controls;

namespace Belsavia
{
    /// <summary>
    /// Holds no fields; all state that checkAlarm reads and writes lives on the Device and its
    /// Alarm object, so separate instances behave identically.
    /// </summary>
    class AlarmRepository
    {
        /// <summary>
        /// Changes the given device through its setters and returns that same device. It sets the
        /// alarm-post flag and the alarm relay but never clears them back to false or 0. If device
        /// is null, the first setStatus call throws NullReferenceException.
        /// </summary>
        public Device checkAlarm(Device device)
        {
            // Default text kept when no status-changing block is active; the first four blocks
            // never replace it.
            String statusText = "Online";
            // Status starts at 0 on every call, so a code set on an earlier call disappears once
            // its condition clears.
            device.setStatus(0);

            // Every block compares against exactly 1, so any other value, such as 2 or -1, counts
            // as inactive.
            if (device.getCompressorDelay() == 1) // jesli compresorDelay jest jedynką to 
            {
                // Example with checks every 10 s and the flag on from t=0 to t=40: a message goes
                // out at t=0 if the stored time was older than 90 s, then nothing more, because
                // each call refreshes the timestamp. If the flag returns at t=100, the gap since
                // the last refresh at t=40 is 60 s and nothing is posted; if it returns at t=140,
                // the gap is 100 s and a new message is sent.
                if ((DateTime.Now - device.Alarm.getisCompressorDelay()).TotalSeconds >= 90) //jesli od ostatniego wystapienia minelo co najmniej 90 sekund
                {
                    // Message line: the local time as HH:mm:ss dd.MM.yyyy, then name(serial), then
                    // the event text. DateTime.Now is read again here, so this stamp can differ
                    // slightly from the instant compared above.
                    Notification.addMsgToList(System.DateTime.Now.ToString("HH:mm:ss dd.MM.yyyy"), device.getName() + "(" + device.getSerial() + ")", "Odszranianie");
                    // Set to true here and in every other block, never back to false, so it stays
                    // true once any block posts.
                    device.setAlarmPost(true);
                }
                // The refresh runs on every active call, not only when a message is posted, and
                // that keeps repeats quiet while the condition holds; moving it inside the 90 s
                // check would resend the message every 90 s.
                device.Alarm.setisCompressorDelay(System.DateTime.Now);
            }

            // Compressor relay and defrosting share one timestamp, so both being on, or switching
            // from one to the other without a gap, yields a single message.
            if ((device.getCompressorRelay() == 1) || (device.getDefrosting() == 1))
            {
                if ((DateTime.Now - device.Alarm.getisCompressorRelay()).TotalSeconds >= 90)
                {
                    Notification.addMsgToList(System.DateTime.Now.ToString("HH:mm:ss dd.MM.yyyy"), device.getName() + "(" + device.getSerial() + ")", "Załączenie agregatu");
                    device.setAlarmPost(true);
                }
                device.Alarm.setisCompressorRelay(System.DateTime.Now);
            }

            // The two fan flags share one timestamp in the same way.
            if ((device.getFansRelay() == 1) || (device.getFan() == 1))
            {
                if ((DateTime.Now - device.Alarm.getisFansRelay()).TotalSeconds >= 90)
                {
                    Notification.addMsgToList(System.DateTime.Now.ToString("HH:mm:ss dd.MM.yyyy"), device.getName() + "(" + device.getSerial() + ")", "Włączony wentylatylator");
                    device.setAlarmPost(true);
                }
                device.Alarm.setisFansRelay(System.DateTime.Now);
            }
            
            // Like the three blocks above, the light relay posts messages but leaves the status
            // and the status text unchanged.
            if (device.getColdRoomLightRelay() == 1)
            {
                if ((DateTime.Now - device.Alarm.getisColdRoomLightRelay()).TotalSeconds >= 90)
                {
                    Notification.addMsgToList(System.DateTime.Now.ToString("HH:mm:ss dd.MM.yyyy"), device.getName() + "(" + device.getSerial() + ")", "Włączone oświetlenie");
                    device.setAlarmPost(true);
                }
                device.Alarm.setisColdRoomLightRelay(System.DateTime.Now);
            }

            // Heating counts only when heating mode is 1 and cooling only when it is 0, so at most
            // one of the two blocks runs, and neither runs for any other mode value. From here on,
            // each active block sets the status both inside the 90 s check and after it, so the
            // code is set on every active call, not only when a message is posted.
            if ((device.getHeatingOn() == 1) && (device.getHeatingMode() == 1))
            {
                if ((DateTime.Now - device.Alarm.getisHeatingOn()).TotalSeconds >= 90)
                {
                    Notification.addMsgToList(System.DateTime.Now.ToString("HH:mm:ss dd.MM.yyyy"), device.getName() + "(" + device.getSerial() + ")", "Tryb grzania");
                    device.setStatus(23);
                    device.setAlarmPost(true);
                }
                // Text and status are written unconditionally, so any later active block replaces
                // them; for example, with heating on and Alarm1 set, the device ends with status 2
                // and the Alarm1 text.
                statusText = "Tryb grzania";
                device.Alarm.setisHeatingOn(System.DateTime.Now);
                device.setStatus(23);
            }

            if ((device.getCoolingOn() == 1) && (device.getHeatingMode() == 0))
            {
                if ((DateTime.Now - device.Alarm.getisCoolingOn()).TotalSeconds >= 90)
                {
                    Notification.addMsgToList(System.DateTime.Now.ToString("HH:mm:ss dd.MM.yyyy"), device.getName() + "(" + device.getSerial() + ")", "Tryb chłodzenia");
                    device.setStatus(24);
                    device.setAlarmPost(true);
                }
                statusText = "Tryb chłodzenia";
                device.Alarm.setisCoolingOn(System.DateTime.Now);
                device.setStatus(24);
            }

            if (device.getNormalExternalAlarm() == 1)
            {
                if ((DateTime.Now - device.Alarm.getisNormalExternalAlarm()).TotalSeconds >= 90)
                {
                    Notification.addMsgToList(System.DateTime.Now.ToString("HH:mm:ss dd.MM.yyyy"), device.getName() + "(" + device.getSerial() + ")", "Zewnętrzne urządzenie załączone 1");
                    device.setStatus(20);
                    device.setAlarmPost(true);
                }
                statusText = "Zewnętrzne urządzenie załączone 1";
                device.Alarm.setisNormalExternalAlarm(System.DateTime.Now);
                device.setStatus(20);
            }

            // Alarm1 to Alarm6 are read from device.Alarm, while the other flags are read from the
            // device itself.
            if (device.Alarm.getAlarm1() == 1)
            {
                if ((DateTime.Now - device.Alarm.getisAlarm1()).TotalSeconds >= 90)
                {
                    Notification.addMsgToList(System.DateTime.Now.ToString("HH:mm:ss dd.MM.yyyy"), device.getName() + "(" + device.getSerial() + ")", "Alarm wysokiej temperatury");
                    device.setStatus(2);
                    device.setAlarmPost(true);
                    // Only type 1 devices get the alarm relay set, and only on the call that posts
                    // the message.
                    if ((device.getTyp() == 1))
                    {
                        device.setAlarmRelay(1);
                    }
                }
                statusText = "Alarm wysokiej temperatury";
                device.Alarm.setisAlarm1(System.DateTime.Now);
                device.setStatus(2);
            }

            // Relay handling matches Alarm1; if both alarms are active, the status ends as 3
            // because this block runs later.
            if (device.Alarm.getAlarm2() == 1)
            {
                if ((DateTime.Now - device.Alarm.getisAlarm2()).TotalSeconds >= 90)
                {
                    Notification.addMsgToList(System.DateTime.Now.ToString("HH:mm:ss dd.MM.yyyy"), device.getName() + "(" + device.getSerial() + ")", "Alarm niskiej temperatury");
                    device.setStatus(3);
                    device.setAlarmPost(true);
                    if ((device.getTyp() == 1))
                    {
                        device.setAlarmRelay(1);
                    }
                }
                statusText = "Alarm niskiej temperatury";
                device.Alarm.setisAlarm2(System.DateTime.Now);
                device.setStatus(3);
            }

            // Alarm3 to Alarm6 post messages and set the status but never touch the alarm relay,
            // whatever the type.
            if (device.Alarm.getAlarm3() == 1)
            {
                if ((DateTime.Now - device.Alarm.getisAlarm3()).TotalSeconds >= 90)
                {
                    Notification.addMsgToList(System.DateTime.Now.ToString("HH:mm:ss dd.MM.yyyy"), device.getName() + "(" + device.getSerial() + ")", "Natychmiastowy alarm wysokiej temperatury HACCP");
                    device.setStatus(4);
                    device.setAlarmPost(true);
                }
                statusText = "Natychmiastowy alarm wysokiej temperatury HACCP";
                device.Alarm.setisAlarm3(System.DateTime.Now);
                device.setStatus(4);
            }

            if (device.Alarm.getAlarm4() == 1)
            {
                if ((DateTime.Now - device.Alarm.getisAlarm4()).TotalSeconds >= 90)
                {
                    Notification.addMsgToList(System.DateTime.Now.ToString("HH:mm:ss dd.MM.yyyy"), device.getName() + "(" + device.getSerial() + ")", "Natychmiastowy alarm niskiej temperatury HACCP");
                    device.setStatus(5);
                    device.setAlarmPost(true);
                }
                statusText = "Natychmiastowy alarm niskiej temperatury HACCP";
                device.Alarm.setisAlarm4(System.DateTime.Now);
                device.setStatus(5);
            }

            if (device.Alarm.getAlarm5() == 1)
            {
                if ((DateTime.Now - device.Alarm.getisAlarm5()).TotalSeconds >= 90)
                {
                    Notification.addMsgToList(System.DateTime.Now.ToString("HH:mm:ss dd.MM.yyyy"), device.getName() + "(" + device.getSerial() + ")", "Natychmiastowy Alarm wysokiej temperatury HACPP");
                    device.setStatus(6);
                    device.setAlarmPost(true);
                }
                statusText = "Natychmiastowy alarm wysokiej temperatury HACPP";
                device.Alarm.setisAlarm5(System.DateTime.Now);
                device.setStatus(6);
            }

            if (device.Alarm.getAlarm6() == 1)
            {
                if ((DateTime.Now - device.Alarm.getisAlarm6()).TotalSeconds >= 90)
                {
                    Notification.addMsgToList(System.DateTime.Now.ToString("HH:mm:ss dd.MM.yyyy"), device.getName() + "(" + device.getSerial() + ")", "Natychmiastowy alarm niskiej temperatury HACCP");
                    device.setStatus(7);
                    device.setAlarmPost(true);
                }
                statusText = "Natychmiastowy alarm niskiej temperatury HACCP";
                device.Alarm.setisAlarm6(System.DateTime.Now);
                device.setStatus(7);
            }

            // Some status codes repeat further down (ErrorT1 also sets 15 and ErrorT2 also sets
            // 13), so the status alone does not tell which flag fired, while the text does.
            if (device.getCompactP2() == 1)
            {
                if ((DateTime.Now - device.Alarm.getisCompactP2()).TotalSeconds >= 90)
                {
                    Notification.addMsgToList(System.DateTime.Now.ToString("HH:mm:ss dd.MM.yyyy"), device.getName() + "(" + device.getSerial() + ")", "Zwarcie czujnika odszraniania");
                    device.setStatus(12);
                    device.setAlarmPost(true);
                }
                statusText = "Zwarcie czujnika odszraniania";
                device.Alarm.setisCompactP2(System.DateTime.Now);
                device.setStatus(12);
            }

            if (device.getDisconnectedP2() == 1)
            {
                if ((DateTime.Now - device.Alarm.getisDisconnectedP2()).TotalSeconds >= 90)
                {
                    Notification.addMsgToList(System.DateTime.Now.ToString("HH:mm:ss dd.MM.yyyy"), device.getName() + "(" + device.getSerial() + ")", "Przerwa w obwodzie czujnika odszraniania");
                    device.setStatus(13);
                    device.setAlarmPost(true);
                }
                statusText = "Przerwa w obwodzie czujnika odszraniania";
                device.Alarm.setisDisconnectedP2(System.DateTime.Now);
                device.setStatus(13);
            }

            if (device.getCompactP1() == 1)
            {
                if ((DateTime.Now - device.Alarm.getisCompactP1()).TotalSeconds >= 90)
                {
                    Notification.addMsgToList(System.DateTime.Now.ToString("HH:mm:ss dd.MM.yyyy"), device.getName() + "(" + device.getSerial() + ")", "Zwarcie czujnika komory");
                    device.setStatus(14);
                    device.setAlarmPost(true);
                }
                statusText = "Zwarcie czujnika komory";
                device.Alarm.setisCompactP1(System.DateTime.Now);
                device.setStatus(14);
            }

            if (device.getDisconnectedP1() == 1)
            {
                if ((DateTime.Now - device.Alarm.getisDisconnectedP1()).TotalSeconds >= 90)
                {
                    Notification.addMsgToList(System.DateTime.Now.ToString("HH:mm:ss dd.MM.yyyy"), device.getName() + "(" + device.getSerial() + ")", "Przerwa w obwodzie czujnika komory");
                    device.setStatus(15);
                    device.setAlarmPost(true);
                }
                statusText = "Przerwa w obwodzie czujnika komory";
                device.Alarm.setisDisconnectedP1(System.DateTime.Now);
                device.setStatus(15);
            }

            // The door blocks run after the probe blocks, so an open door overrides a probe fault
            // in the final status and text.
            if (device.getDoorOpenAlarm1() == 1)
            {
                if ((DateTime.Now - device.Alarm.getisDoorOpenAlarm1()).TotalSeconds >= 90)
                {
                    Notification.addMsgToList(System.DateTime.Now.ToString("HH:mm:ss dd.MM.yyyy"), device.getName() + "(" + device.getSerial() + ")", "Drzwi 1 otwarte");
                    device.setStatus(16);
                    device.setAlarmPost(true);
                }
                statusText = "Drzwi 1 otwarte";
                device.Alarm.setisDoorOpenAlarm1(System.DateTime.Now);
                device.setStatus(16);
            }

            if (device.getDoorOpenAlarm2() == 1)
            {
                if ((DateTime.Now - device.Alarm.getisDoorOpenAlarm2()).TotalSeconds >= 90)
                {
                    Notification.addMsgToList(System.DateTime.Now.ToString("HH:mm:ss dd.MM.yyyy"), device.getName() + "(" + device.getSerial() + ")", "Drzwi 2 otwarte");
                    device.setStatus(19);
                    device.setAlarmPost(true);
                }
                statusText = "Drzwi 2 otwarte";
                device.Alarm.setisDoorOpenAlarm2(System.DateTime.Now);
                device.setStatus(19);
            }

            if (device.getErrorT1() == 1)
            {
                if ((DateTime.Now - device.Alarm.getisError1()).TotalSeconds >= 90)
                {
                    Notification.addMsgToList(System.DateTime.Now.ToString("HH:mm:ss dd.MM.yyyy"), device.getName() + "(" + device.getSerial() + ")", "Przerwa w obwodzie czujnika komory P2");
                    device.setStatus(15);
                    device.setAlarmPost(true);
                }
                statusText = "Przerwa w obwodzie czujnika komory P2";
                device.Alarm.setisError1(System.DateTime.Now);
                device.setStatus(15);
            }

            if (device.getErrorT2() == 1)
            {
                if ((DateTime.Now - device.Alarm.getisError2()).TotalSeconds >= 90)
                {
                    Notification.addMsgToList(System.DateTime.Now.ToString("HH:mm:ss dd.MM.yyyy"), device.getName() + "(" + device.getSerial() + ")", "Przerwa w obwodzie czujnika odszraniania P1");
                    device.setStatus(13);
                    device.setAlarmPost(true);
                }
                statusText = "Przerwa w obwodzie czujnika odszraniania P1";
                device.Alarm.setisError2(System.DateTime.Now);
                device.setStatus(13);
            }

            // In this block and the next, the posted message ends in " 1" while the status text
            // does not, so the notification list and the row show different wording.
            if (device.getEmergencyExternalAlarm() == 1)
            {
                if ((DateTime.Now - device.Alarm.getisEmergencyExternalAlarm()).TotalSeconds >= 90)
                {
                    Notification.addMsgToList(System.DateTime.Now.ToString("HH:mm:ss dd.MM.yyyy"), device.getName() + "(" + device.getSerial() + ")", "Awaria zewnętrznego urządzenia 1");
                    device.setStatus(21);
                    device.setAlarmPost(true);
                }
                statusText = "Awaria zewnętrznego urządzenia";
                device.Alarm.setisEmergencyExternalAlarm(System.DateTime.Now);
                device.setStatus(21);
            }

            // Runs last, so when active, its status 22 and its text override every earlier block.
            if (device.getCompressorAlarm() == 1)
            {
                if ((DateTime.Now - device.Alarm.getisCompressorAlarm()).TotalSeconds >= 90)
                {
                    Notification.addMsgToList(System.DateTime.Now.ToString("HH:mm:ss dd.MM.yyyy"), device.getName() + "(" + device.getSerial() + ")", "Nieprawidłowa wartość ciśnienia 1");
                    device.setStatus(22);
                    device.setAlarmPost(true);
                }
                statusText = "Nieprawidłowa wartość ciśnienia";
                device.Alarm.setisCompressorAlarm(System.DateTime.Now);
                device.setStatus(22);
            }


            // Only the row matching the type is updated; for a type other than 1, 2 or 3, the
            // status is still set but no row text changes.
            if(device.getTyp() == 1) // jeśli typ to EC
            {
                device.ListRowEK.setTextStatus(statusText);
            }

            if (device.getTyp() == 2) // jesli typ to EU
            {
                device.ListRow.setTextStatus(statusText);
            }

            if (device.getTyp() == 3) // jesli typ to E30
            {
                device.List2030.setTextStatus(statusText);
            }
               



            // Returned after all blocks, so the status, the text and the flags reflect every block
            // active on this call.
            return device;
       
        }
    }
}
