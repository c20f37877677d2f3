namespace aeroInterConn
{
    //Event listener interface InternetConnectionEventListener
    public interface InternetConnectionEventListener
    {
        void InternetConnectionChanged();
    }
}
