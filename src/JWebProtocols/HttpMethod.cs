namespace JWebProtocols
{
    //request method of JHttp.GetPage, sent as its name
    public enum HttpMethod
    {
        GET
    }
}
