/*
 * Parses and rebuilds an MFA secret string made of three delimited parts: a type name, a "1"/"0"
 * set flag and a data segment. The string constructor fills the fields only when the split gives
 * exactly three parts, and otherwise keeps its defaults. ToString writes the parts back in the
 * same order.
 */
using SystemManagement.Application.Extensions;
using SystemManagement.Application.Features.InternalUser;

namespace SystemManagement.Application.Utilities
{
    public class MfaDataHelper
    {
        /// <summary>
        /// The parameterless constructor starts at NotSet, overriding the YubiKey property
        /// initializer.
        /// </summary>
        public MfaDataHelper()
        {
            Type = InternalUserMfaEnums.MfaTypes.NotSet;
            HasBeenSet = false;
            Data = string.Empty;
        }

        #region Constructor

        public MfaDataHelper(string mfaSecret)
        {

            // Empty input, or a split that does not give exactly three parts, leaves YubiKey,
            // unset and empty data.
            Type = InternalUserMfaEnums.MfaTypes.YubiKey;
            HasBeenSet = false;
            Data = string.Empty;
            if (!string.IsNullOrEmpty(mfaSecret))
            {

                var mfas = mfaSecret.Split(InternalUserConstants.MFA_SECRET_DELIMITER);
                if (mfas != null && mfas.Length != 0)
                {
                    if (mfas.Length == 3)
                    {
                        string type = mfas[0];
                        // The type is looked up by name, with NotSet passed as the fallback.
                        this.Type = type.GetByName<InternalUserMfaEnums.MfaTypes>(InternalUserMfaEnums.MfaTypes.NotSet);
                        string hasBeenSet = mfas[1];
                        if (!string.IsNullOrEmpty(hasBeenSet) && hasBeenSet == "1")
                        {
                            this.HasBeenSet = true;
                        }
                        else
                        {
                            this.HasBeenSet = false;
                        }
                        // Every occurrence of the data delimiter is removed, not only a leading
                        // one.
                        this.Data = mfas[2].Replace(InternalUserConstants.MFA_DATA_DELIMITER, "");
                    }
                }
            }
        }

        #endregion

        #region Public Properties

        public InternalUserMfaEnums.MfaTypes Type { get; set; } = InternalUserMfaEnums.MfaTypes.YubiKey;
        public bool HasBeenSet { get; set; }

        public string HasBeenSetString
        {
            get
            {
                if (this.HasBeenSet)
                {
                    return "1";
                }
                return "0";
            }
        }


        public string Data { get; set; } = string.Empty;
        public string KeyNumber
        {
            get
            {
                // Data shorter than 12 characters, for example 11, gives an empty key number.
                if (string.IsNullOrEmpty(this.Data) || this.Data.Length < 12)
                {
                    return string.Empty;
                }
                return this.Data.Substring(0, 12);
            }
        }


        #endregion

        #region Public Overrides

        public override string ToString()
        {
            // The type is written as its integer value, and the data is prefixed with the data
            // delimiter.
            return $"{(int)this.Type}{InternalUserConstants.MFA_SECRET_DELIMITER}{this.HasBeenSetString}{InternalUserConstants.MFA_SECRET_DELIMITER}{InternalUserConstants.MFA_DATA_DELIMITER}{this.Data}";
        }

        #endregion
    }

}
