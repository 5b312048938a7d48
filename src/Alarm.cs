/*
 * Holds alarm and equipment-state data: six integer values and a larger set of DateTime values,
 * each with a get/set method pair. Each pair reads and writes the same storage as the property or
 * public field of that name, so the methods and direct member access can be used interchangeably.
 * No member validates, derives or links values; each holds what was last written, or its default.
 */
using System;

namespace Belsavia
{
    /// <summary>
    /// With no access modifier the class is internal, so only code in the same assembly can use it.
    /// </summary>
    class Alarm
    {
        /// <summary>
        /// Auto-properties that have never been set read as default(DateTime), which is
        /// DateTime.MinValue, not the current time.
        /// </summary>
        public DateTime isAlarm1 { get; set; }
        public DateTime isAlarm2 { get; set; }
        public DateTime isAlarm3 { get; set; }
        public DateTime isAlarm4 { get; set; }
        public DateTime isAlarm5 { get; set; }
        public DateTime isAlarm6 { get; set; }

        /// <summary>
        /// These int properties default to 0 and accept any int, negatives included. Their
        /// declaration order (5 and 6 before 3 and 4) does not affect their values or the methods
        /// below.
        /// </summary>
        public int Alarm1 { get; set; }
        public int Alarm2 { get; set; }
        public int Alarm5 { get; set; }
        public int Alarm6 { get; set; }
        public int Alarm3 { get; set; }
        public int Alarm4 { get; set; }

        /// <summary>
        /// These are public fields rather than properties, so WPF data binding, which resolves
        /// properties only, cannot bind to them directly; the get/set methods below are the
        /// method-based access to them.
        /// </summary>
        public DateTime isCompressorDelay;
        public DateTime isCompressorRelay;
        public DateTime isFansRelay;
        public DateTime isFan;
        public DateTime isColdRoomLightRelay;
        public DateTime isCompactP2;
        public DateTime isDisconnectedP2;
        public DateTime isCompactP1;
        public DateTime isDisconnectedP1;
        public DateTime isDoorOpenAlarm1;
        public DateTime isDoorOpenAlarm2;
        public DateTime isDefrosting;
        public DateTime isError1;
        public DateTime isError2;
        public DateTime isHeatingOn;
        public DateTime isCoolingOn;
        public DateTime isNormalExternalAlarm;
        public DateTime isEmergencyExternalAlarm;
        public DateTime isCompressorAlarm;

        /// <summary>
        /// Plain assignment with no checks; calling it twice keeps only the second value.
        /// </summary>
        public void setisAlarm1(DateTime isAlarm1)
        {
            this.isAlarm1 = isAlarm1;
        }

        /// <summary>
        /// DateTime is a struct, so the caller receives a copy and changing it does not alter the
        /// stored value.
        /// </summary>
        public DateTime getisAlarm1()
        {
            return isAlarm1;
        }

        public void setisAlarm2(DateTime isAlarm2)
        {
            this.isAlarm2 = isAlarm2;
        }

        public DateTime getisAlarm2()
        {
            return isAlarm2;
        }

        public void setisAlarm3(DateTime isAlarm3)
        {
            this.isAlarm3 = isAlarm3;
        }

        public DateTime getisAlarm3()
        {
            return isAlarm3;
        }

        public void setisAlarm4(DateTime isAlarm4)
        {
            this.isAlarm4 = isAlarm4;
        }

        public DateTime getisAlarm4()
        {
            return isAlarm4;
        }

        public void setisAlarm5(DateTime isAlarm5)
        {
            this.isAlarm5 = isAlarm5;
        }

        public DateTime getisAlarm5()
        {
            return isAlarm5;
        }

        public void setisAlarm6(DateTime isAlarm6)
        {
            this.isAlarm6 = isAlarm6;
        }

        public DateTime getisAlarm6()
        {
            return isAlarm6;
        }

        /// <summary>
        /// Any int is stored unchanged; for example, setAlarm1(-5) followed by getAlarm1() returns
        /// -5.
        /// </summary>
        public void setAlarm1(int Alarm1)
        {
            this.Alarm1 = Alarm1;
        }

        public int getAlarm1()
        {
            return Alarm1;
        }

        public void setAlarm2(int Alarm2)
        {
            this.Alarm2 = Alarm2;
        }

        public int getAlarm2()
        {
            return Alarm2;
        }

        public void setAlarm3(int Alarm3)
        {
            this.Alarm3 = Alarm3;
        }

        public int getAlarm3()
        {
            return Alarm3;
        }

        public void setAlarm4(int Alarm4)
        {
            this.Alarm4 = Alarm4;
        }

        public int getAlarm4()
        {
            return Alarm4;
        }

        public void setAlarm5(int Alarm5)
        {
            this.Alarm5 = Alarm5;
        }

        public int getAlarm5()
        {
            return Alarm5;
        }

        public void setAlarm6(int Alarm6)
        {
            this.Alarm6 = Alarm6;
        }

        public int getAlarm6()
        {
            return Alarm6;
        }

        /// <summary>
        /// From here each pair wraps a public field; writing the field directly has the same effect
        /// as calling its setter, because each setter only assigns.
        /// </summary>
        public void setisCompressorDelay(DateTime isCompressorDelay)
        {
            this.isCompressorDelay = isCompressorDelay;
        }

        public DateTime getisCompressorDelay()
        {
            return isCompressorDelay;
        }
        public void setisCompressorRelay(DateTime isCompressorRelay)
        {
            this.isCompressorRelay = isCompressorRelay;
        }
        public DateTime getisCompressorRelay()
        {
            return isCompressorRelay;
        }
        public void setisFansRelay(DateTime isFansRelay)
        {
            this.isFansRelay = isFansRelay;
        }
        public DateTime getisFansRelay()
        {
            return isFansRelay;
        }
        public void setisColdRoomLightRelay(DateTime isColdRoomLightRelay)
        {
            this.isColdRoomLightRelay = isColdRoomLightRelay;
        }
        public DateTime getisColdRoomLightRelay()
        {
            return isColdRoomLightRelay;
        }
        public void setisCompactP2(DateTime isCompactP2)
        {
            this.isCompactP2 = isCompactP2;
        }
        public DateTime getisCompactP2()
        {
            return isCompactP2;
        }
        public void setisDisconnectedP2(DateTime isDisconnectedP2)
        {
            this.isDisconnectedP2 = isDisconnectedP2;
        }
        public DateTime getisDisconnectedP2()
        {
            return isDisconnectedP2;
        }
        public void setisCompactP1(DateTime isCompactP1)
        {
            this.isCompactP1 = isCompactP1;
        }
        public DateTime getisCompactP1()
        {
            return isCompactP1;
        }
        public void setisDisconnectedP1(DateTime isDisconnectedP1)
        {
            this.isDisconnectedP1 = isDisconnectedP1;
        }
        public DateTime getisDisconnectedP1()
        {
            return isDisconnectedP1;
        }
        public void setisDoorOpenAlarm1(DateTime isDoorOpenAlarm1)
        {
            this.isDoorOpenAlarm1 = isDoorOpenAlarm1;
        }
        public DateTime getisDoorOpenAlarm1()
        {
            return isDoorOpenAlarm1;
        }
        public void setisDoorOpenAlarm2(DateTime isDoorOpenAlarm2)
        {
            this.isDoorOpenAlarm2 = isDoorOpenAlarm2;
        }
        public DateTime getisDoorOpenAlarm2()
        {
            return isDoorOpenAlarm2;
        }
        public void setisDefrosting(DateTime isDefrosting)
        {
            this.isDefrosting = isDefrosting;
        }
        public DateTime getisDefrosting()
        {
            return isDefrosting;
        }
        public void setisError1(DateTime isError1)
        {
            this.isError1 = isError1;
        }
        public DateTime getisError1()
        {
            return isError1;
        }
        public void setisError2(DateTime isError2)
        {
            this.isError2 = isError2;
        }
        public DateTime getisError2()
        {
            return isError2;
        }
        public void setisHeatingOn(DateTime isHeatingOn)
        {
            this.isHeatingOn = isHeatingOn;
        }
        public DateTime getisHeatingOn()
        {
            return isHeatingOn;
        }
        public void setisCoolingOn(DateTime isCoolingOn)
        {
            this.isCoolingOn = isCoolingOn;
        }
        public DateTime getisCoolingOn()
        {
            return isCoolingOn;
        }
        public void setisFan(DateTime isFan)
        {
            this.isFan = isFan;
        }
        public DateTime getisFan()
        {
            return isFan;
        }
        public void setisNormalExternalAlarm(DateTime isNormalExternalAlarm)
        {
            this.isNormalExternalAlarm = isNormalExternalAlarm;
        }
        public DateTime getisNormalExternalAlarm()
        {
            return isNormalExternalAlarm;
        }
        public void setisEmergencyExternalAlarm(DateTime isEmergencyExternalAlarm)
        {
            this.isEmergencyExternalAlarm = isEmergencyExternalAlarm;
        }
        public DateTime getisEmergencyExternalAlarm()
        {
            return isEmergencyExternalAlarm;
        }
        public void setisCompressorAlarm(DateTime isCompressorAlarm)
        {
            this.isCompressorAlarm = isCompressorAlarm;
        }
        public DateTime getisCompressorAlarm()
        {
            return isCompressorAlarm;
        }
        /// <summary>
        /// An empty constructor leaves every DateTime member at DateTime.MinValue and every int
        /// property at 0 until a setter or assignment changes it.
        /// </summary>
        public Alarm()
        {
        }
    }
}
