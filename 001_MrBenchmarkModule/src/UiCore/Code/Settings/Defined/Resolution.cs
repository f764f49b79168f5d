/*
 * Pairs width and height settings into one resolution. Its display text is "W x H", followed by an
 * aspect tag found by cross-multiplication (first match wins) and a 720p or 1080p tag.
 */
namespace UiCore.Code
{
    public sealed class Resolution
    {
        public Resolution(int width, int height)
        {
            Width = new BasicSetting(Id.ScreenWidth, width);
            Height = new BasicSetting(Id.ScreenHeight, height);
        }

        public BasicSetting Width { get; set; }
        public BasicSetting Height { get; set; }

        public override string ToString()
        {
            string s = Width.TextValue() + " x " + Height.TextValue();

            int w = Width.ValueAsInteger();
            int h = Height.ValueAsInteger();
            // For 1920 x 1080, 16*1080 = 9*1920 = 17280, giving "1920 x 1080 (16:9) (1080p)". A 0
            // x 0 resolution matches the first test and shows "(16:10)".
            if (16 * h == 10 * w)
                s += " (16:10)";
            else if (16 * h == 9 * w)
                s += " (16:9)";
            else if (4 * h == 3 * w)
                s += " (4:3)";
            else if (5 * h == 4 * w)
                s += " (5:4)";

            if (w == 1920 && h == 1080)
                s += " (1080p)";
            else if (w == 1280 && h == 720)
                s += " (720p)";

            return s;
        }
    }
}
