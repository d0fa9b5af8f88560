namespace RENTEVIA.Abstract.Browser.Handler
{
}
