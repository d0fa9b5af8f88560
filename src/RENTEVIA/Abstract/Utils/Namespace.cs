namespace RENTEVIA.Abstract.Utils
{
}
