namespace Ixtelin.Synapse3.ViewModelCommon
{
    /// <summary>
    /// The page's tabs, in their order on the page.
    /// </summary>
    public enum TabIndexEnum
    {
        AudioTab = 0,
        LightingTab = 1,
        PowerSavingTab = 2
    }
}
