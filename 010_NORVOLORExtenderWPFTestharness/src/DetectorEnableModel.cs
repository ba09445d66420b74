/*
 * Wraps one hardware id and an enabled flag for data binding. Display name and id are read-only
 * and forward to the id passed to the constructor. Only the flag can change, and it notifies
 * listeners when it does.
 */
using NORVOLOR.Extender.Data.Ed;
using System.ComponentModel;

namespace NORVOLOR.Extender.WPF.Testharness;

/// <summary>
/// ViewModel for a detector hardware item that can be enabled or disabled
/// </summary>
public sealed class DetectorEnableModel : INotifyPropertyChanged
{
    private readonly EdHardwareId edHardwareId;
    private bool isDetectorEnabled;

    // Constructor
    public DetectorEnableModel(EdHardwareId edHardwareId, bool enabled)
    {
        this.edHardwareId = edHardwareId;
        isDetectorEnabled = enabled;
    }

    /// <summary>
    /// Whether the detector is enabled
    /// </summary>
    public bool IsDetectorEnabled
    {
        get { return isDetectorEnabled; }
        set
        {
            // Setting the same value again raises no PropertyChanged event, so bindings are not
            // refreshed for nothing.
            if (isDetectorEnabled != value)
            {
                isDetectorEnabled = value;
                RaisePropertyChangedEvent(nameof(IsDetectorEnabled));
            }
        }
    }

    public string DisplayName
    {
        get { return edHardwareId.DisplayName; }
    }

    public EdHardwareId EdHardwareId
    {
        get { return edHardwareId; }
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    private void RaisePropertyChangedEvent(string propertyName)
    {
        // With no subscribers the null-conditional call does nothing instead of throwing.
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
