/*
 * A fixed-tip probe with a diameter that writes itself as a Hard_Probe element for the XML probe
 * file. The constructor's expansion coefficient is a default that GarroDex's reader overwrites
 * with the file's value. For read-only probes with one of three exact names, OnWriteXml also
 * embeds translated names.
 */
namespace GarroDex.Server.ProbeManagement
{
    using System;
    using System.Globalization;
    using System.Xml;

    internal class HardProbe : Probe
    {
        /// <summary>
        /// 9.6e-6 is only the starting value; ReadHardProbes replaces it with the file's
        /// Expansion_Coefficient.
        /// </summary>
        public HardProbe(string name) : base(name, ProbeType.HardProbe)
        {
            ExpansionCoefficient = 9.6e-6;
        }

        public double Diameter { get; set; }

        protected override void OnWriteXml(XmlWriter writer)
        {
            // XmlWriter needs attributes before any child element, so the type marker that
            // ReadProbes dispatches on is written first and lands on the Probe element the caller
            // opened.
            writer.WriteAttributeString("type", "Hard_Probe");
            writer.WriteElementString("Name", Name);

            // The localized descriptions for the official probes are embedded into this file format.
            if (IsReadOnly)
            {
                // The match is exact and case-sensitive, and other read-only names get no
                // descriptions. Each call passes a number and a translated name, and the two ball
                // probes also get an empty Name_Descriptive element first.
                switch (Name)
                {
                    case "3mm Ball Probe":
                        writer.WriteFullElementString("Name_Descriptive", string.Empty);
                        writer.WriteElementLanguageDescription(1046, "Sensor esférico de 3 mm");
                        writer.WriteElementLanguageDescription(2058, "Palpador de esfera de 3 mm");
                        writer.WriteElementLanguageDescription(1036, "Palpeur sphérique 3 mm");
                        writer.WriteElementLanguageDescription(2052, "3mm 球状探针");
                        writer.WriteElementLanguageDescription(1040, "Sonda a sfera 3 mm");
                        writer.WriteElementLanguageDescription(1041, "3 mm ボール プローブ");
                        writer.WriteElementLanguageDescription(1031, "Kugelmesssonde 3 mm");
                        writer.WriteElementLanguageDescription(1033, "3mm Ball Probe");
                        break;
                    case "6mm Ball Probe":
                        writer.WriteFullElementString("Name_Descriptive", string.Empty);
                        writer.WriteElementLanguageDescription(1046, "Sensor esférico de 6 mm");
                        writer.WriteElementLanguageDescription(2058, "Palpador de esfera de 6 mm");
                        writer.WriteElementLanguageDescription(1036, "Palpeur sphérique 6 mm");
                        writer.WriteElementLanguageDescription(2052, "6mm 球状探针");
                        writer.WriteElementLanguageDescription(1040, "Sonda a sfera 6 mm");
                        writer.WriteElementLanguageDescription(1041, "6 mm ボール プローブ");
                        writer.WriteElementLanguageDescription(1031, "Kugelmesssonde 6 mm");
                        writer.WriteElementLanguageDescription(1033, "6mm Ball Probe");
                        break;
                    case "Point Probe":
                        writer.WriteElementLanguageDescription(1046, "Sensor pontual");
                        writer.WriteElementLanguageDescription(2058, "Palpador de punta");
                        writer.WriteElementLanguageDescription(1036, "Palpeur à pointe");
                        writer.WriteElementLanguageDescription(2052, "点状探针");
                        writer.WriteElementLanguageDescription(1040, "Sonda a punta");
                        writer.WriteElementLanguageDescription(1041, "点プローブ");
                        writer.WriteElementLanguageDescription(1031, "Punktmesssonde");
                        writer.WriteElementLanguageDescription(1033, "Point Probe");
                        break;
                }
            }

            writer.WriteElementString("Expansion_Coefficient", ExpansionCoefficient.ToString(CultureInfo.InvariantCulture));
            writer.WriteElementString("Diameter", Diameter.ToString(CultureInfo.InvariantCulture));
            // These two timing values are fixed for this probe type, and ReadHardProbes does not
            // read them back.
            writer.WriteElementString("Debounce_Time", "0");
            writer.WriteElementString("Min_Assert_Time", "1");
            writer.WriteFullElementString("Picture", Image);
            writer.WriteElementString("Favorite", Convert.ToInt32(IsFavorite).ToString());
            writer.WriteElementString("Read_Only", Convert.ToInt32(IsReadOnly).ToString());
            // Probe_Id is written to the file but not read back, because AddProbe assigns new ids
            // on load.
            writer.WriteElementString("Probe_Id", Id.ToString());

            WriteCompensations(writer);
        }
    }
}
