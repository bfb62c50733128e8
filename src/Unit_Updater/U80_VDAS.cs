namespace Unit_Updater
{
    class U80_VDAS : BaseInstrument
    {
    }
}
