namespace Unit_Updater
{
    class U150_VDAS : BaseInstrument
    {
    }
}
