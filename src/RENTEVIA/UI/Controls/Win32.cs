using System.Numerics;
using System.Windows.Interop;
using System.Windows;

namespace RENTEVIA.UI.Controls
{
}
