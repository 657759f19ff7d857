namespace MelvoVio
{
    /// <summary>
    /// Error codes of the forecast results. eFail is the value a result starts with
    /// (PythonForecastResult sets -1): a result still at eFail has not failed, and its values are
    /// kept; each model's catch block sets its own code.
    /// </summary>
    public enum DorlevelAIErrorCodes
    {
        eFail = -1,
        eARIMAFC = 1,
        eTBATSFC = 2,
        eNNARFC = 3,
        eProphetFC = 4,
        emSSAFC = 5
    }
}
