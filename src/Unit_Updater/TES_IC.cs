namespace Unit_Updater
{
    class TES_IC : BaseInstrument
    {
    }
}
