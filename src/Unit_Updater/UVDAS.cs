namespace Unit_Updater
{
    class UVDAS : BaseInstrument
    {
    }
}
