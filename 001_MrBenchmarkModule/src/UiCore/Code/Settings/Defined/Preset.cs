/*
 * Wraps a Preset.Enum choice as an ISetting, giving it a fixed display name, an id from Id.Preset
 * and a lowercase text value.
 */
namespace UiCore.Code
{
    public sealed class Preset : ISetting
    {
        private Enum m_Enumeration;
        public Preset(Enum enumeration)
        {
            m_Enumeration = enumeration;
        }
        public Preset.Enum Enumeration()
        {
            return m_Enumeration;
        }
        public string Name()
        {
            return "Preset";
        }
        public string NameId()
        {
            return Id.Preset;
        }
        public string TextValue()
        {
            // Maps each of the four presets to its lowercase name, and any other value cast to the
            // enum falls through to an empty string.
            switch (m_Enumeration)
            {
                case Preset.Enum.Custom:
                    return "custom";
                case Preset.Enum.Entry:
                    return "entry";
                case Preset.Enum.Performance:
                    return "performance";
                case Preset.Enum.Extreme:
                    return "extreme";
            }
            return "";
        }

        public enum Enum
        {
            Custom,
            Entry,
            Performance,
            Extreme
        }
    }
}
