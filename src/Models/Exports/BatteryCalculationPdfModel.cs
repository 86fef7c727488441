/*
 * Builds an export snapshot of a battery calculation. Create takes the project name, source file
 * and panel type, trims the notes, and copies the input, including its load list. The result
 * object itself is kept as passed. Init-only properties fix the top-level values once the model is
 * built.
 */
namespace BelvoTec.Studio.Models.Exports;

public sealed class BatteryCalculationPdfModel
{
    public string ProjectName { get; init; } = string.Empty;
    public string SourceFileName { get; init; } = string.Empty;
    public string PanelType { get; init; } = string.Empty;
    public string Notes { get; init; } = string.Empty;
    public BatteryCalculationInput Input { get; init; } = new();
    public BatteryCalculationResult Result { get; init; } = new();

    /// <summary>
    /// The project may be null, and each project-derived string then becomes empty. Passing a null
    /// input or result throws ArgumentNullException. Null notes become empty text.
    /// </summary>
    public static BatteryCalculationPdfModel Create(FireProject project, BatteryCalculationInput input, BatteryCalculationResult result, string notes)
    {
        ArgumentNullException.ThrowIfNull(input);
        ArgumentNullException.ThrowIfNull(result);
        return new BatteryCalculationPdfModel
        {
            ProjectName = project?.ProjectName ?? string.Empty,
            SourceFileName = project?.SourceFileName ?? string.Empty,
            PanelType = project?.PanelType ?? string.Empty,
            Notes = notes?.Trim() ?? string.Empty,
            Input = new BatteryCalculationInput
            {
                InputMode = input.InputMode,
                QuiescentCurrentMa = input.QuiescentCurrentMa,
                AlarmCurrentMa = input.AlarmCurrentMa,
                StandbyHours = input.StandbyHours,
                AlarmMinutes = input.AlarmMinutes,
                AgeingAllowancePercent = input.AgeingAllowancePercent,
                DesignMarginPercent = input.DesignMarginPercent,
                SelectedBatteryCapacityAh = input.SelectedBatteryCapacityAh,
                Loads = input.Loads.Select(load => new BatteryLoadItem
                {
                    Description = load.Description,
                    QuiescentCurrentMa = load.QuiescentCurrentMa,
                    AlarmCurrentMa = load.AlarmCurrentMa
                }).ToList()
            },
            Result = result
        };
    }
}
