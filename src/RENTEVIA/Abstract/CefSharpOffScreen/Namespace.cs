namespace RENTEVIA.Abstract.CefSharpOffScreen
{
}
