namespace RENTEVIA.Abstract.Consts
{
}
