namespace Unit_Updater
{
    class Base : BaseInstrument
    {
    }
}
