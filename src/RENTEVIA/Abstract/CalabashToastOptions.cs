/*
 * Holds the display settings for a toast notification: size, placement, display time, font, icon,
 * colors and border. Each setting has a default that a caller can override before showing the
 * toast. Closed, Click and Style can only be assigned from within this assembly.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Brush = System.Windows.Media.Brush;
using BrushConverter = System.Windows.Media.BrushConverter;
using SystemFonts = System.Windows.SystemFonts;


namespace RENTEVIA.Abstract
{
    /// <summary>
    /// Toast选项
    /// </summary>
    public class CalabashToastOptions
    {

        public double Width { get; set; } = 120;

        public double Height { get; set; } = 110;

        public Thickness Margin { get; set; } = new Thickness(0, 60, 0, 0);

        public int Time { get; set; } = 2000;

        public ToastLocation Location { get; set; } = ToastLocation.OwnerTopCenter;

        /// <summary>
        /// BrushConverter parses the hex color string each time an options object is built. The
        /// cast is needed because ConvertFromString returns object.
        /// </summary>
        public Brush Foreground { get; set; } = (Brush)new BrushConverter().ConvertFromString("#333333");

        public FontStyle FontStyle { get; set; } = SystemFonts.MessageFontStyle;

        public FontStretch FontStretch { get; set; } = FontStretches.Normal;

        public double FontSize { get; set; } = 14;

        public FontFamily FontFamily { get; set; } = SystemFonts.MessageFontFamily;

        public FontWeight FontWeight { get; set; } = FontWeights.Bold;

        public double IconSize { get; set; } = 26;

        /// <summary>
        /// Icon, BorderBrush, HorizontalContentAlignment, VerticalOffset and CanManualClose have no
        /// initializer, so they start at their type defaults: enum value 0, null, 0 or false.
        /// </summary>
        public ToastIcons Icon { get; set; }

        public CornerRadius CornerRadius { get; set; } = new CornerRadius(5);

        public Thickness BorderThickness { get; set; } = new Thickness(3);

        public Brush Background { get; set; } = (Brush)new BrushConverter().ConvertFromString("#ECEBFF");

        public Brush BorderBrush { get; set; }

        public VerticalAlignment VerticalContentAlignment { get; set; } = VerticalAlignment.Center;

        public HorizontalAlignment HorizontalContentAlignment { get; set; }

        /// <summary>
        /// The setter is internal, so outside code can read the handler but only this assembly can
        /// assign it.
        /// </summary>
        public EventHandler<EventArgs> Closed { get; internal set; }

        public EventHandler<EventArgs> Click { get; internal set; }

        public string Style { get; internal set; }

        public double VerticalOffset {get; set;}

         public bool CanManualClose {get; set;}
        
    }

}
