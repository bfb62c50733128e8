namespace Unit_Updater
{
    class TES_UI : Base
    {
    }
}
