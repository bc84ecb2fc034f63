/*
 * Holds one system setting with its names, owning system id, optional int and text values, a bit
 * value and an enabled flag, and turns the two booleans into display text through one shared
 * helper.
 */
namespace SystemManagement.Application.Responses.SystemSetting
{
    public class GetSettingsResponse
    {
        public int Id { get; set; }
        public string InternalName { get; set; } = null!;
        public string ExternalName { get; set; } = null!;
        public int SystemId { get; set; }
        public int? IntValue { get; set; } = null!;
        public string VarcharValue { get; set; } = null!;
        public bool BitValue { get; set; }
        public bool IsEnabled { get; set; }

        public string IsEnabledText
        {
            get
            {
                return GetBoolString(IsEnabled);
            }
        }
        public string BitValueText
        {
            get
            {
                return GetBoolString(BitValue);
            }
        }

        /// <summary>
        /// Checks null first, then true, so every other value falls through to No.
        /// </summary>
        private string GetBoolString(bool? value)
        {
            if (value == null)
                return "N/A";
            if (value == true)
                return "Yes";
            return "No";
        }
    }
}
