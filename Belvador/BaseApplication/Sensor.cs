/*
 * Stores one sensor's settings as plain properties with no checks of their own; the SensorEdit
 * methods clamp values before writing them and OR in the Dirty flags, while UpdateSensorHeartBeat
 * assigns GeneralConfigDirty outright.
 */
namespace BaseApplication
{
/// <summary>
/// A sensor's stored settings, as the profiles' SensorEdit and UpdateSensor* methods change them.
/// </summary>
public class Sensor : ISensor
{
    public double ReportInterval { get; set; }
    public double ActiveStateInterval { get; set; }
    public long Hysteresis { get; set; }
    public long MinimumThreshold { get; set; }
    public long MaximumThreshold { get; set; }
    public long Calibration1 { get; set; }
    public long Calibration2 { get; set; }
    public long Calibration3 { get; set; }
    public long Calibration4 { get; set; }
    public int Recovery { get; set; }
    public int MeasurementsPerTransmission { get; set; }
    /// <summary>
    /// Not part of ISensor, so code holding only the interface cannot read or set it.
    /// </summary>
    public int TransmitIntervalLink { get; set; }
    public string FirmwareVersion { get; set; }
    public string GenerationType { get; set; }
    public bool GeneralConfigDirty { get; set; }
    public bool GeneralConfig2Dirty { get; set; }
    public bool ProfileConfigDirty { get; set; }
    public bool ProfileConfig2Dirty { get; set; }
}
}
