namespace aeroLang
{
    //Event listener interface for language changes
    public interface IEventListener
    {
        void InformCultureChanged();
    }
}
