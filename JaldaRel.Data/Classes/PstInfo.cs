namespace JaldaRel.Data.Classes
{
    /// <summary>
    /// A source PST file and the password that opens it, kept encrypted.
    /// </summary>
    public class PstInfo
    {
        public string Path { get; set; }

        public string EncryptedPassword { get; set; }

        /// <summary>
        /// Empty when the file has no password.
        /// </summary>
        public string DecryptedPassword
        {
            get
            {
                return string.IsNullOrEmpty(EncryptedPassword)
                    ? string.Empty
                    : PasswordEncryption.Decrypt(EncryptedPassword, "ENCRYPTION_PASSWORD_PLACEHOLDER");
            }
        }
    }
}
