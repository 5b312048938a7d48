/*
 * Holds the state and settings of one unit: temperatures, set points, alarm limits, relay and
 * input flags, timestamps, contact details and several list and parameter objects. These are kept
 * as a mix of public fields and auto-properties. Most members also have a getX/setX pair that
 * reads or writes them directly with no checks, so the accessors and direct access reach the same
 * storage. Some members start from non-zero values: 999 for both temperatures, 2 for the Compact
 * and Disconnected flags, 3 for ErrorStep, and DateSave 30 seconds in the past. Callers see those
 * values until they write.
 */
using System;
using System.Collections.Generic;

namespace Belsavia
{

    class Device
    {

        /// <summary>
        /// Plain public fields, unlike the auto-properties further down; each is reached both
        /// directly and through its getX/setX method.
        /// </summary>
        public double Hysteresis, TemporarySettingTemp;
        public int D1, Defrosting, Compressor, Fan, AlarmReport, Light;
        public bool Online;
        public bool WasOnline;
        public int NrRejestru { get; set; }
        public int Id { get; set; }
        public int NewId { get; set; }
        public int Typ { get; set; }
        public int Possition { get; set; }
        /// <summary>
        /// Both temperatures start at 999 instead of 0, so a Device that never had setTemp1 or
        /// setTemp2 called reports 999 from getTemp1 and getTemp2.
        /// </summary>
        public double Temp1 = 999, Temp2 = 999;
        public string Name { get; set; }
        public string Serial { get; set; }
        /// <summary>
        /// All of these start at 0 except CompactP1, CompactP2, DisconnectedP1 and DisconnectedP2,
        /// which start at 2; getCompactP1 on a new instance therefore returns 2.
        /// </summary>
        public int CompressorDelay, CompressorRelay, FansRelay, ColdRoomLightRelay, DrippingStatue, 
                    AlarmRelay, DoorOpenAlarm, DoorOpenAlarm1, DoorOpenAlarm2, CompactDoor, CompactP1 = 2, CompactP2 = 2,
                    DisconnectedP1 = 2, DisconnectedP2 = 2;
        public double OnTempCoolingMode, OffTempCoolingMode, OnTempHeatingMode, OffTempHeatingMode, DefrostTemperature;
        public double SettingTemp { get; set; }
        public double AlarmUp { get; set; }
        public double AlarmDown { get; set; }
        public double Alarm1Up { get; set; }
        public double Alarm1Down { get; set; }
        public double Alarm2Up { get; set; }
        public double Alarm2Down { get; set; }
        public double Max { get; set; }
        public double Min { get; set; }
        public int CoolingStatus, CompressorAlarm, ErrorT1, ErrorT2,
                    EmergencyExternalAlarm, NormalExternalAlarm, ComperssorStartDelay,
                    OverTempAlarmPowerOn;
        public double OverTempAlarm;
        public int OverTempAlarmDelay;
        public double UpperLimitAlarmValue, LowerLimitAlarmValue;
        public int TempAlarmMode, HeatingWireRealy, FanManagedMode;
        public double FanStartUpTemp, FanStopTemp, FanStartUpTempDif;
        /// <summary>
        /// ErrorStep starts at 3, while DigitalInput1, DigitalInput2 and ProgressSave start at 0.
        /// </summary>
        public int DigitalInput1, DigitalInput2, ErrorStep = 3, ProgressSave;
        /// <summary>
        /// Field initializers run once for each new Device, so each instance reads the local clock
        /// when it is built: DateSave is 30 seconds before that moment and DatePost is that moment,
        /// e.g. built at 12:00:00 gives DateSave 11:59:30.
        /// </summary>
        public System.DateTime DateSave = DateTime.Now.AddSeconds(-30), DatePost = DateTime.Now;
        /// <summary>
        /// Date and CrDate have no initializer, so they hold default(DateTime) until setDate or
        /// setCrDate is called.
        /// </summary>
        public System.DateTime Date { get; set; }
        public System.DateTime CrDate { get; set; }

        /// <summary>
        /// Null until setSkey is called; Status starts at 0.
        /// </summary>
        public string Skey;
        public int Status;

        public bool AlarmPost;

        /// <summary>
        /// Created with every Device, so Alarm is non-null on a new instance unless a caller
        /// assigns over it; the list and parameter objects below start as null instead.
        /// </summary>
        public Alarm Alarm = new Alarm();

        public string Email { get; set; }
        public string Phone { get; set; }
        public string SmsInfo { get; set; }
        public int SmsSend { get; set; }

        public bool OnDefrost;

        /// <summary>
        /// None of these four has an initializer, so code reading them before assignment gets null.
        /// </summary>
        public List ListRow { get; set; }
        public ListEK ListRowEK { get; set;  }
        public Ecb2030W List2030 { get; set; }
        public EditParam ListEdit { get; set; }

        /// <summary>
        /// Heating and cooling flags are separate ints with no link between them; setting HeatingOn
        /// does not change CoolingOn.
        /// </summary>
        public int HeatingMode, HeatingOn;
        public int CoolingOn;

        /// <summary>
        /// Kept as a 64-bit value; setTimeLogs and getTimeLogs pass it through unchanged.
        /// </summary>
        public long TimeLogs;

        /// <summary>
        /// Lower-case, unlike the other members, and reached through setVersion and getVersion.
        /// </summary>
        public int version;

        public int AuxD1, AuxD2;

        /// <summary>
        /// Returns Name, so string conversion of a Device shows its name; if Name was never set
        /// this returns null.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// The parameter shares the member's name, so this.Name is needed to reach the property;
        /// without it the assignment would write the parameter to itself and leave the Device
        /// unchanged. The same holds for every setter below.
        /// </summary>
        public void setName(string Name)
        {
            this.Name = Name;
        }

        public string getName()
        {
            return Name;
        }

        /// <summary>
        /// Stores the value as given, with no range or duplicate check against other Devices.
        /// </summary>
        public void setId(int ID)
        {
            this.Id = ID;
        }

        public int getId()
        {
            return Id;
        }

        public void setSerial(string Serial)
        {
            this.Serial = Serial;
        }

        public string getSerial()
        {
            return Serial;
        }

        /// <summary>
        /// Replaces the 999 start value; no conversion or rounding is applied.
        /// </summary>
        public void setTemp1(double Temp1)
        {
            this.Temp1 = Temp1;
        }

        /// <summary>
        /// Returns 999 on a Device whose reading was never set.
        /// </summary>
        public double getTemp1()
        {
            return Temp1;
        }

        public void setTemp2(double Temp2)
        {
            this.Temp2 = Temp2;
        }

        public double getTemp2()
        {
            return Temp2;
        }

        /// <summary>
        /// Hysteresis is a public field, so this setter and direct assignment are interchangeable.
        /// </summary>
        public void setHysteresis(double Hysteresis)
        {
            this.Hysteresis = Hysteresis;
        }

        public double getHysteresis()
        {
            return Hysteresis;
        }

        /// <summary>
        /// SettingTemp is an auto-property; this method writes through its setter, with no
        /// comparison against Max or Min.
        /// </summary>
        public void setSettingTemp(double SettingTemp)
        {
            this.SettingTemp = SettingTemp;
        }

        public double getSettingTemp()
        {
            return SettingTemp;
        }

        /// <summary>
        /// TemporarySettingTemp is kept apart from SettingTemp; writing one leaves the other as it
        /// was.
        /// </summary>
        public void setTemporarySettingTemp(double TemporarySettingTemp)
        {
            this.TemporarySettingTemp = TemporarySettingTemp;
        }

        public double getTemporarySettingTemp()
        {
            return TemporarySettingTemp;
        }

        /// <summary>
        /// AlarmUp and AlarmDown are stored independently, with no check that one is above the
        /// other; the Alarm1 and Alarm2 pairs below work the same way.
        /// </summary>
        public void setAlarmUp(double AlarmUp)
        {
            this.AlarmUp = AlarmUp;
        }

        public double getAlarmUp()
        {
            return AlarmUp;
        }

        public void setAlarmDown(double AlarmDown)
        {
            this.AlarmDown = AlarmDown;
        }

        public double getAlarmDown()
        {
            return AlarmDown;
        }

        public void setAlarm1Up(double Alarm1Up)
        {
            this.Alarm1Up = Alarm1Up;
        }

        public double getAlarm1Up()
        {
            return Alarm1Up;
        }

        public void setAlarm1Down(double Alarm1Down)
        {
            this.Alarm1Down = Alarm1Down;
        }

        public double getAlarm1Down()
        {
            return Alarm1Down;
        }

        public void setAlarm2Up(double Alarm2Up)
        {
            this.Alarm2Up = Alarm2Up;
        }

        public double getAlarm2Up()
        {
            return Alarm2Up;
        }

        public void setAlarm2Down(double Alarm2Down)
        {
            this.Alarm2Down = Alarm2Down;
        }

        public double getAlarm2Down()
        {
            return Alarm2Down;
        }

        /// <summary>
        /// Max and Min are stored as given; no accessor compares them.
        /// </summary>
        public void setMax(double Max)
        {
            this.Max = Max;
        }

        public double getMax()
        {
            return Max;
        }

        public void setMin(double Min)
        {
            this.Min = Min;
        }

        public double getMin()
        {
            return Min;
        }

        /// <summary>
        /// Overwrites the start value taken 30 seconds before construction.
        /// </summary>
        public void setDateSave(System.DateTime DateSave)
        {
            this.DateSave = DateSave;
        }

        /// <summary>
        /// Returns the construction time minus 30 seconds until setDateSave is called.
        /// </summary>
        public System.DateTime getDateSave()
        {
            return DateSave;
        }

        /// <summary>
        /// Overwrites the construction-time start value of DatePost.
        /// </summary>
        public void setDatePost(System.DateTime DatePost)
        {
            this.DatePost = DatePost;
        }

        public System.DateTime getDatePost()
        {
            return DatePost;
        }

        public void setDate(System.DateTime Date)
        {
            this.Date = Date;
        }

        /// <summary>
        /// Returns default(DateTime) until setDate has been called.
        /// </summary>
        public System.DateTime getDate()
        {
            return Date;
        }

        public void setCrDate(System.DateTime CrDate)
        {
            this.CrDate = CrDate;
        }

        public System.DateTime getCrDate()
        {
            return CrDate;
        }

        /// <summary>
        /// Email, Phone and SmsInfo are stored as given; null and empty strings are accepted like
        /// any other.
        /// </summary>
        public void setEmail(string Email)
        {
            this.Email = Email;
        }

        public string getEmail()
        {
            return Email;
        }

        public void setPhone(string Phone)
        {
            this.Phone = Phone;
        }

        public string getPhone()
        {
            return Phone;
        }

        public void setSmsInfo(string SmsInfo)
        {
            this.SmsInfo = SmsInfo;
        }

        public string getSmsInfo()
        {
            return SmsInfo;
        }

        /// <summary>
        /// SmsSend is an int set and read without range checks.
        /// </summary>
        public void setSmsSend(int SmsSend)
        {
            this.SmsSend = SmsSend;
        }

        public int getSmsSend()
        {
            return SmsSend;
        }

        /// <summary>
        /// D1 through Light are int fields; their setters store any int, negatives included.
        /// </summary>
        public void setD1(int D1)
        {
            this.D1 = D1;
        }

        public int getD1()
        {
            return D1;
        }

        public void setDefrosting(int Defrosting)
        {
            this.Defrosting = Defrosting;
        }

        public int getDefrosting()
        {
            return Defrosting;
        }

        public void setCompressor(int Compressor)
        {
            this.Compressor = Compressor;
        }

        public int getCompressor()
        {
            return Compressor;
        }

        public void setFan(int Fan)
        {
            this.Fan = Fan;
        }

        public int getFan()
        {
            return Fan;
        }

        public void setAlarmReport(int AlarmReport)
        {
            this.AlarmReport = AlarmReport;
        }

        public int getAlarmReport()
        {
            return AlarmReport;
        }

        public void setLight(int Light)
        {
            this.Light = Light;
        }

        public int getLight()
        {
            return Light;
        }

        /// <summary>
        /// Online and WasOnline are independent fields; this setter does not copy the old value
        /// into WasOnline, so callers that track a change set both themselves.
        /// </summary>
        public void setOnline(bool Online)
        {
            this.Online = Online;
        }

        public bool getOnline()
        {
            return Online;
        }

        public void setWasOnline(bool WasOnline)
        {
            this.WasOnline = WasOnline;
        }

        public bool getWasOnline()
        {
            return WasOnline;
        }

        public void setCompressorDelay(int CompressorDelay)
        {
            this.CompressorDelay = CompressorDelay;
        }

        public int getCompressorDelay()
        {
            return CompressorDelay;
        }

        public void setCompressorRelay(int CompressorRelay)
        {
            this.CompressorRelay = CompressorRelay;
        }

        public int getCompressorRelay()
        {
            return CompressorRelay;
        }

        public void setFansRelay(int FansRelay)
        {
            this.FansRelay = FansRelay;
        }

        public int getFansRelay()
        {
            return FansRelay;
        }

        public void setColdRoomLightRelay(int ColdRoomLightRelay)
        {
            this.ColdRoomLightRelay = ColdRoomLightRelay;
        }

        public int getColdRoomLightRelay()
        {
            return ColdRoomLightRelay;
        }

        public void setDrippingStatue(int DrippingStatue)
        {
            this.DrippingStatue = DrippingStatue;
        }

        public int getDrippingStatue()
        {
            return DrippingStatue;
        }

        public void setAlarmRelay(int AlarmRelay)
        {
            this.AlarmRelay = AlarmRelay;
        }

        public int getAlarmRelay()
        {
            return AlarmRelay;
        }

        public void setDoorOpenAlarm(int DoorOpenAlarm)
        {
            this.DoorOpenAlarm = DoorOpenAlarm;
        }

        public int getDoorOpenAlarm()
        {
            return DoorOpenAlarm;
        }

        public void setDoorOpenAlarm1(int DoorOpenAlarm1)
        {
            this.DoorOpenAlarm1 = DoorOpenAlarm1;
        }

        public int getDoorOpenAlarm1()
        {
            return DoorOpenAlarm1;
        }

        public void setDoorOpenAlarm2(int DoorOpenAlarm2)
        {
            this.DoorOpenAlarm2 = DoorOpenAlarm2;
        }

        public int getDoorOpenAlarm2()
        {
            return DoorOpenAlarm2;
        }

        /// <summary>
        /// Overwrites the start value of 2.
        /// </summary>
        public void setCompactP1(int CompactP1)
        {
            this.CompactP1 = CompactP1;
        }

        /// <summary>
        /// Returns 2 on a new Device until setCompactP1 is called; CompactP2 and the Disconnected
        /// pair below behave the same.
        /// </summary>
        public int getCompactP1()
        {
            return CompactP1;
        }

        public void setCompactP2(int CompactP2)
        {
            this.CompactP2 = CompactP2;
        }

        public int getCompactP2()
        {
            return CompactP2;
        }

        public void setDisconnectedP1(int DisconnectedP1)
        {
            this.DisconnectedP1 = DisconnectedP1;
        }

        public int getDisconnectedP1()
        {
            return DisconnectedP1;
        }

        public void setDisconnectedP2(int DisconnectedP2)
        {
            this.DisconnectedP2 = DisconnectedP2;
        }

        public int getDisconnectedP2()
        {
            return DisconnectedP2;
        }

        public void setCompactDoor(int CompactDoor)
        {
            this.CompactDoor = CompactDoor;
        }
        public int getCompactDoor()
        {
            return CompactDoor;
        }

        /// <summary>
        /// Stores a plain int, not a Belsavia.Produkt.Typ object; only the number is kept.
        /// </summary>
        public void setTyp(int Typ)
        {
            this.Typ = Typ;
        }

        public int getTyp()
        {
            return Typ;
        }

        /// <summary>
        /// The cooling and heating on/off thresholds are four independent doubles; no setter checks
        /// their order against the others.
        /// </summary>
        public void setOnTempCoolingMode(double OnTempCoolingMode)
        {
            this.OnTempCoolingMode = OnTempCoolingMode;
        }

        public double getOnTempCoolingMode()
        {
            return OnTempCoolingMode;
        }

        public void setOffTempCoolingMode(double OffTempCoolingMode)
        {
            this.OffTempCoolingMode = OffTempCoolingMode;
        }

        public double getOffTempCoolingMode()
        {
            return OffTempCoolingMode;
        }

        public void setOnTempHeatingMode(double OnTempHeatingMode)
        {
            this.OnTempHeatingMode = OnTempHeatingMode;
        }

        public double getOnTempHeatingMode()
        {
            return OnTempHeatingMode;
        }

        public void setOffTempHeatingMode(double OffTempHeatingMode)
        {
            this.OffTempHeatingMode = OffTempHeatingMode;
        }

        public double getOffTempHeatingMode()
        {
            return OffTempHeatingMode;
        }

        public void setDefrostTemperature(double DefrostTemperature)
        {
            this.DefrostTemperature = DefrostTemperature;
        }

        public double getDefrostTemperature()
        {
            return DefrostTemperature;
        }

        /// <summary>
        /// CoolingStatus, CompressorAlarm and the error flags below are ints stored without
        /// validation.
        /// </summary>
        public void setCoolingStatus(int CoolingStatus)
        {
            this.CoolingStatus = CoolingStatus;
        }

        public int getCoolingStatus()
        {
            return CoolingStatus;
        }

        public void setCompressorAlarm(int CompressorAlarm)
        {
            this.CompressorAlarm = CompressorAlarm;
        }

        public int getCompressorAlarm()
        {
            return CompressorAlarm;
        }

        public void setErrorT1(int ErrorT1)
        {
            this.ErrorT1 = ErrorT1;
        }

        public int getErrorT1()
        {
            return ErrorT1;
        }

        public void setErrorT2(int ErrorT2)
        {
            this.ErrorT2 = ErrorT2;
        }

        public int getErrorT2()
        {
            return ErrorT2;
        }

        public void setEmergencyExternalAlarm(int EmergencyExternalAlarm)
        {
            this.EmergencyExternalAlarm = EmergencyExternalAlarm;
        }

        public int getEmergencyExternalAlarm()
        {
            return EmergencyExternalAlarm;
        }

        public void setNormalExternalAlarm(int NormalExternalAlarm)
        {
            this.NormalExternalAlarm = NormalExternalAlarm;
        }

        public int getNormalExternalAlarm()
        {
            return NormalExternalAlarm;
        }

        public void setComperssorStartDelay(int ComperssorStartDelay)
        {
            this.ComperssorStartDelay = ComperssorStartDelay;
        }

        public int getComperssorStartDelay()
        {
            return ComperssorStartDelay;
        }

        public void setOverTempAlarmPowerOn(int OverTempAlarmPowerOn)
        {
            this.OverTempAlarmPowerOn = OverTempAlarmPowerOn;
        }

        public int getOverTempAlarmPowerOn()
        {
            return OverTempAlarmPowerOn;
        }

        /// <summary>
        /// OverTempAlarm is a double, while OverTempAlarmDelay and OverTempAlarmPowerOn are ints;
        /// each has its own pair of accessors.
        /// </summary>
        public void setOverTempAlarm(double OverTempAlarm)
        {
            this.OverTempAlarm = OverTempAlarm;
        }

        public double getOverTempAlarm()
        {
            return OverTempAlarm;
        }

        public void setOverTempAlarmDelay(int OverTempAlarmDelay)
        {
            this.OverTempAlarmDelay = OverTempAlarmDelay;
        }

        public int getOverTempAlarmDelay()
        {
            return OverTempAlarmDelay;
        }

        /// <summary>
        /// The upper and lower alarm limits are stored separately; neither setter reads the other
        /// value.
        /// </summary>
        public void setUpperLimitAlarmValue(double UpperLimitAlarmValue)
        {
            this.UpperLimitAlarmValue = UpperLimitAlarmValue;
        }

        public double getUpperLimitAlarmValue()
        {
            return UpperLimitAlarmValue;
        }

        public void setLowerLimitAlarmValue(double LowerLimitAlarmValue)
        {
            this.LowerLimitAlarmValue = LowerLimitAlarmValue;
        }

        public double getLowerLimitAlarmValue()
        {
            return LowerLimitAlarmValue;
        }

        public void setTempAlarmMode(int TempAlarmMode)
        {
            this.TempAlarmMode = TempAlarmMode;
        }

        public int getTempAlarmMode()
        {
            return TempAlarmMode;
        }

        public void setHeatingWireRealy(int HeatingWireRealy)
        {
            this.HeatingWireRealy = HeatingWireRealy;
        }

        public int getHeatingWireRealy()
        {
            return HeatingWireRealy;
        }

        public void setFanManagedMode(int FanManagedMode)
        {
            this.FanManagedMode = FanManagedMode;
        }

        public int getFanManagedMode()
        {
            return FanManagedMode;
        }

        /// <summary>
        /// FanStartUpTemp, FanStopTemp and FanStartUpTempDif are three stored values; none is
        /// computed from the others.
        /// </summary>
        public void setFanStartUpTemp(double FanStartUpTemp)
        {
            this.FanStartUpTemp = FanStartUpTemp;
        }

        public double getFanStartUpTemp()
        {
            return FanStartUpTemp;
        }

        public void setFanStopTemp(double FanStopTemp)
        {
            this.FanStopTemp = FanStopTemp;
        }

        public double getFanStopTemp()
        {
            return FanStopTemp;
        }

        public void setFanStartUpTempDif(double FanStartUpTempDif)
        {
            this.FanStartUpTempDif = FanStartUpTempDif;
        }

        public double getFanStartUpTempDif()
        {
            return FanStartUpTempDif;
        }

        public void setDigitalInput1(int DigitalInput1)
        {
            this.DigitalInput1 = DigitalInput1;
        }

        public int getDigitalInput1()
        {
            return DigitalInput1;
        }

        public void setDigitalInput2(int DigitalInput2)
        {
            this.DigitalInput2 = DigitalInput2;
        }

        public int getDigitalInput2()
        {
            return DigitalInput2;
        }

        public void setProgressSave(int ProgressSave)
        {
            this.ProgressSave = ProgressSave;
        }

        public int getProgressSave()
        {
            return ProgressSave;
        }

        /// <summary>
        /// Overwrites the start value of 3.
        /// </summary>
        public void setErrorStep(int ErrorStep)
        {
            this.ErrorStep = ErrorStep;
        }

        /// <summary>
        /// Returns 3 on a new Device until setErrorStep is called.
        /// </summary>
        public int getErrorStep()
        {
            return ErrorStep;
        }

        public void setSkey(string Skey)
        {
            this.Skey = Skey;
        }

        /// <summary>
        /// Returns null until setSkey has been called.
        /// </summary>
        public string getSkey()
        {
            return Skey;
        }

        public void setStatus(int Status)
        {
            this.Status = Status;
        }

        public int getStatus()
        {
            return Status;
        }

        public void setAlarmPost(bool AlarmPost)
        {
            this.AlarmPost = AlarmPost;
        }

        public bool getAlarmPost()
        {
            return AlarmPost;
        }

        /// <summary>
        /// OnDefrost is a bool kept apart from the int Defrosting; setting one does not update the
        /// other.
        /// </summary>
        public void setOnDefrost(bool OnDefrost)
        {
            this.OnDefrost = OnDefrost;
        }

        public bool getOnDefrost()
        {
            return OnDefrost;
        }

        public void setHeatingOn(int HeatingOn)
        {
            this.HeatingOn = HeatingOn;
        }

        public int getHeatingOn()
        {
            return HeatingOn;
        }

        public void setHeatingMode(int HeatingMode)
        {
            this.HeatingMode = HeatingMode;
        }

        public int getHeatingMode()
        {
            return HeatingMode;
        }

        public void setCoolingOn(int CoolingOn)
        {
            this.CoolingOn = CoolingOn;
        }

        public int getCoolingOn()
        {
            return CoolingOn;
        }

        public void setTimeLogs(long TimeLogs)
        {
            this.TimeLogs = TimeLogs;
        }

        public long getTimeLogs()
        {
            return TimeLogs;
        }

        /// <summary>
        /// this.version is required because the parameter has the same name, including case, as the
        /// field.
        /// </summary>
        public void setVersion(int version)
        {
            this.version = version;
        }

        public int getVersion()
        {
            return version;
        }

        /// <summary>
        /// AuxD1 and AuxD2 start at 0 and are stored as given.
        /// </summary>
        public void setAuxD1(int AuxD1)
        {
            this.AuxD1 = AuxD1;
        }

        public int getAuxD1()
        {
            return AuxD1;
        }

        public void setAuxD2(int AuxD2)
        {
            this.AuxD2 = AuxD2;
        }

        public int getAuxD2()
        {
            return AuxD2;
        }
    }

}
