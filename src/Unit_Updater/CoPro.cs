namespace Unit_Updater
{
    class CoPro : BaseInstrument
    {
    }
}
