namespace RENTEVIA.Abstract.MultipushModel
{
}
