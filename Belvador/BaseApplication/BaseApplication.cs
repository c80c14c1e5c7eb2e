/*
 * Declares integer-backed enumerations that name numeric codes for sensor application types,
 * battery kinds, profile types, light ranges, Wi-Fi security modes and 20 mA supply modes. Every
 * member has an explicit value, so a number read or stored elsewhere maps to a member by that
 * value and not by its position in the list.
 */
namespace BaseApplication
{
/// <summary>
/// The values are sparse rather than contiguous. Casting a number that is absent here, such as 7,
/// still yields an eSensorApplication, but it matches no named member, so Enum.IsDefined is needed
/// to tell such values apart.
/// </summary>
public enum eSensorApplication
{
    DC_Voltage_1V = 1,
    Temperature = 2,
    Dry_Contact = 3,
    Water_Detection = 4,
    Activity_Detection = 5,
    Magnetic_Presence = 6,
    Open_Closed = 9,
    Button = 11,
    Control_2_Output = 12,
    Local_Alert = 13,
    ID = 14,
    Accelerometer_Snapshot = 15,
    Accelerometer_Impact_Detection = 16,
    Activity_Number = 19,
    Accelerometer_Motion_Over_Time = 20,
    Lux = 21,
    Current_20mA = 22,
    Infared_Motion = 23,
    Flex = 24,
    Liquid_Tape_8 = 26,
    Light_Detection = 27,
    Compass = 28,
    Humidity_Grains_Per_Pound = 30,
    AC_Voltage_500 = 32,
    Vehicle_Detection = 33,
    CO_Gas = 34,
    High_Temperature = 35,
    Liquid_Tape_24 = 36,
    Activity_Timer = 42,
    Humidity = 43,
    Range_Extender = 45,
    Low_Temperature = 46,
    Pulse_Counter_4_Input = 47,
    Pulse_Counter_1_Input = 48,
    SevenSwitchStateBase = 49,
    Seat_Occupancy = 51,
    Air_Flow_Detection = 52,
    Gas_H2S = 56,
    DC_Voltage_50V = 59,
    AC_Voltage_Detection = 64,
    Water_Temperature = 65,
    Asset = 66,
    Ultrasonic_Ranger = 67,
    Pulse_Counter_2_Input = 69,
    Resistance = 70,
    DC_Voltage_Detection = 71,
    DC_Voltage_5V = 72,
    Filtered_Pulse_Counter_1_Input = 73,
    DC_Voltage_10V = 74,
    Tilt = 75,
    Basic_Control = 76,
    Water_Area = 78,
    Preassure_50PSI = 79,
    Preassure_300PSI = 82,
    Preassure_NPSI = 83,
    Duct_Temperature = 84,
    Thermocouple = 86,
    Filtered_Pulse_Counter = 90,
    Quad_Temperature = 92,
    Current_Zero_To_Twenty_Amp = 93,
    Current_Zero_To_OneFifty_Amp = 94,
    VibrationMeter = 95,
    Thermostat = 97,
    Galtenix_PIR = 101,
    Air_Quality = 102,
    Differential_Pressure = 103,
    Ultrasonic_Ranger_Industrial = 105,
    CO2_Meter = 106,
    Light_Sensor = 107,
    Three_Phase_Current_Meter = 109,
    Advanced_Vibration = 111,
    DC_Voltage_200V = 113,
    Air_Speed = 114,
    CO_MeterBase = 116,
    Car_Detect = 119,
    Current_Zero_To_500_Amp = 120,
    Voltage_Meter_500 = 122,
    Voltage_Detect_200_VDC = 123,
    Propane = 124,
    MultiStageThermostat = 125,
    Geforce_MaxAvg = 126,
    Handheld_Food_Probe = 128,
    Three_Phase_500_Amp_Meter = 129,
    Tilt_Detection = 130,
    Soil_Moisture = 135,
    Digital_Temperature = 136,
    Three_Phase_20_Amp_Meter = 137,
    PIR_Humidity = 138,
    LightSensor_PPFD = 139,
    Advanced_Vibration2 = 142,
    Site_Survey = 143,
    Pressure_750PSI = 144,
    Pressure_3000PSI = 145,
    Motion_RH_WaterDetect = 150,
    FiveInputDryContact = 151,
    TwoInputPulseCounter = 153,
    ResistiveBridgeMeter = 154,
}
/// <summary>
/// Members are listed out of numeric order, and only their explicit values matter. Reordering lines
/// changes nothing, but editing a value changes how stored codes map to members.
/// </summary>
public enum eSensorBattery
{
    Line = 3,
    CR2032 = 1,
    AAx2 = 2,
    AAx1 = 6,
    AAx1r = 7,
    CR123 = 9,
    G2_CR2032 = 14,
    G2_AAx2 = 15,
    G2_AAx1 = 16,
}
}
namespace Belvador
{
/// <summary>
/// Trigger is 2 and Interval is 1, so default(eApplicationProfileType), which is 0, names neither.
/// </summary>
public enum eApplicationProfileType
{
    Trigger = 2,
    Interval = 1,
}
/// <summary>
/// The binary literals equal 0, 33, 66 and 100 and rise in declaration order. No_Light is also the
/// default value of the type.
/// </summary>
public enum eLightRange
{
    No_Light = 0b0,
    Low_Light = 0b100001,
    Medium_Light = 0b1000010,
    Full_Light = 0b1100100,
}
/// <summary>
/// OPEN is 0, so a field of this type that was never assigned reads as OPEN.
/// </summary>
public enum eWIFI_SecurityMode
{
    OPEN = 0,
    WEP = 1,
    WPA = 2,
}
/// <summary>
/// The supply and measuring mode of the high resolution 20 mA sensor, stored in Calibration3.
/// </summary>
public enum eAmpsPower
{
    LowVoltage_3_6V_MeasureELO = 1,
    HighVoltage_10_30V_MeasureELO = 2,
    LowVoltage_3_6V_Internal4_20_mA = 3,
    HighVoltage_10_30V_Internal4_20_mA = 4,
}
}
