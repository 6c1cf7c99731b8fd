/*
 * Singleton with encryption helpers and ASCII Base64 conversion. encrypt and decrypt use Rijndael
 * in ECB mode with ISO10126 padding, taking the UTF-8 bytes of the key string as the key. Both
 * return null on any exception. decrypt only reverses encrypt when given the same key string.
 */
using UnityEngine;
using System;


[Prefab]
public class GameEngineCrypt : GameEngineSingleton<GameEngineCrypt> {
    public byte[] encrypt(String toEncrypt, String key){
        try{
            // The UTF-8 byte length must be a valid Rijndael key size of 16, 24 or 32 bytes, or
            // setting Key throws and null is returned. For example, a 16-character ASCII key gives
            // 16 bytes.
            byte[] keyArray = System.Text.Encoding.UTF8.GetBytes(key);

            byte[] toEncryptArray = System.Text.Encoding.UTF8.GetBytes(toEncrypt);
            System.Security.Cryptography.RijndaelManaged rDel = new System.Security.Cryptography.RijndaelManaged();

            rDel.Key = keyArray;
            rDel.Mode = System.Security.Cryptography.CipherMode.ECB;
            // ISO10126 fills the padding with random bytes and puts the pad length in the last
            // byte, so the same input and key can produce different ciphertexts.
            rDel.Padding = System.Security.Cryptography.PaddingMode.ISO10126;
            System.Security.Cryptography.ICryptoTransform cTransform = rDel.CreateEncryptor();

            byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0,toEncryptArray.Length);

            return (resultArray);
        }
        catch{
        }

        return null;
    }

    public String decrypt(byte[] toEncryptArray, String key){
        try{
            byte[] keyArray = System.Text.Encoding.UTF8.GetBytes(key);
            System.Security.Cryptography.RijndaelManaged rDel = new System.Security.Cryptography.RijndaelManaged();

            rDel.Key = keyArray;
            rDel.Mode = System.Security.Cryptography.CipherMode.ECB;
            rDel.Padding = System.Security.Cryptography.PaddingMode.ISO10126;
            System.Security.Cryptography.ICryptoTransform cTransform = rDel.CreateDecryptor();

            byte[] resultArray = cTransform.TransformFinalBlock( toEncryptArray, 0, toEncryptArray.Length );

            return System.Text.Encoding.UTF8.GetString(resultArray);
        }
        catch{
        }

        return null;
    }

    /// <summary>
    /// ASCII encoding turns non-ASCII characters into '?', so they do not survive a round trip
    /// through FromBase64.
    /// </summary>
    public String ToBase64(string asciiText) {
        byte[] encbuff = System.Text.Encoding.ASCII.GetBytes(asciiText);
        return Convert.ToBase64String(encbuff);
    }

    public String FromBase64(string base64Text) {
        // Invalid Base64 input makes Convert.FromBase64String throw FormatException. Unlike
        // encrypt and decrypt, this method does not catch it.
        byte[] decbuff = Convert.FromBase64String(base64Text);
        return System.Text.Encoding.ASCII.GetString(decbuff);
    }
}
