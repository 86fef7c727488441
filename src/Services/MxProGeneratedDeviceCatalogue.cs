namespace BelvoTec.Studio.Services;

/// <summary>
/// Placeholder for the device catalogue generated from the panel maker's device type list, which
/// is not available to this build. AddAll adds nothing, so device types decode through the
/// hand-written entries and the fallback in MxProDeviceTypeLookup.
/// </summary>
public static class MxProGeneratedDeviceCatalogue
{
    public static void AddAll(Dictionary<string, MxProDeviceTypeDefinition> definitions)
    {
    }
}
