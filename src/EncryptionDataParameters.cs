    /// <summary>
    /// Byte keys for encryption entries stored in AuthenticationValues; they must stay distinct.
    /// </summary>
    public static class EncryptionDataParameters
    {
        /// <summary>Key for encryption mode in AuthenticationValues.</summary>
        public const byte Mode = 0;
        
        /// <summary>Key for encryption secret1 in AuthenticationValues.</summary>
        public const byte Secret1 = 1;
        
        /// <summary>Key for encryption secret2 AuthenticationValues.</summary>
        public const byte Secret2 = 2;
    }
