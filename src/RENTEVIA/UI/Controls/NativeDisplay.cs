namespace RENTEVIA.UI.Controls
{
}
