namespace BaseApplication
{
/// <summary>
/// The settings of one sensor that the application profiles read and edit. Intervals are in
/// minutes; the Dirty flags mark which configuration block has to be sent to the sensor.
/// </summary>
public interface ISensor
{
    double ReportInterval { get; set; }
    double ActiveStateInterval { get; set; }
    long Hysteresis { get; set; }
    long MinimumThreshold { get; set; }
    long MaximumThreshold { get; set; }
    long Calibration1 { get; set; }
    long Calibration2 { get; set; }
    long Calibration3 { get; set; }
    long Calibration4 { get; set; }
    int Recovery { get; set; }
    int MeasurementsPerTransmission { get; set; }
    string FirmwareVersion { get; set; }
    /// <summary>
    /// The platform string that GetDefaults reads, e.g. one containing "GEN2".
    /// </summary>
    string GenerationType { get; set; }
    bool GeneralConfigDirty { get; set; }
    bool GeneralConfig2Dirty { get; set; }
    bool ProfileConfigDirty { get; set; }
    bool ProfileConfig2Dirty { get; set; }
}
}
