/*
 * Encrypts the first element named data in an XML document, in place, as an XML Encryption
 * EncryptedData element, and turns the first EncryptedData element back into plain XML. The public
 * File methods build a Rijndael key from a fixed string, run the private Encrypt or Decrypt helper
 * on the given document, clear the key and return that same document object. Both directions must
 * derive the key the same way, because the key is the only thing that links them.
 */
using System;
using System.Text;
namespace ES
{
    class Encryption_and_dcryption
    {
        /// <summary>
        /// enc加密
        /// </summary>
        private void Encrypt(System.Xml.XmlDocument Doc, string ElementName, System.Security.Cryptography.SymmetricAlgorithm Key)
        {
            // 查找名为ElementName的元素
            System.Xml.XmlElement EElement = Doc.GetElementsByTagName(ElementName)[0] as System.Xml.XmlElement;

            // 创建用于加密XML元素的对象
            System.Security.Cryptography.Xml.EncryptedXml eXml = new System.Security.Cryptography.Xml.EncryptedXml();

            // 使用指定的密钥加密XML元素
            byte[] EncryptedElement = eXml.EncryptData(EElement, Key, false);

            // 创建EncryptedData对象
            System.Security.Cryptography.Xml.EncryptedData EData = new System.Security.Cryptography.Xml.EncryptedData();

            // 设置EncryptedData对象的加密类型
            EData.Type = System.Security.Cryptography.Xml.EncryptedXml.XmlEncElementUrl;

            // 获得用于标识加密数据的加密算法的URI
            String EncryptionMethod = null;
            // The algorithm URI is picked from the key's type. RijndaelManaged passes the Rijndael
            // test, which chooses by key size; a 256-bit key, for example, gives the AES-256 URI.
            // Any other type or size leaves the URI null.
            if (Key is System.Security.Cryptography.TripleDES)
            {
                EncryptionMethod = System.Security.Cryptography.Xml.EncryptedXml.XmlEncTripleDESUrl;
            }
            else if (Key is System.Security.Cryptography.DES)
            {
                EncryptionMethod = System.Security.Cryptography.Xml.EncryptedXml.XmlEncDESUrl;
            }
            if (Key is System.Security.Cryptography.Rijndael)
            {
                switch (Key.KeySize)
                {
                    case 128:
                        EncryptionMethod = System.Security.Cryptography.Xml.EncryptedXml.XmlEncAES128Url;
                        break;
                    case 192:
                        EncryptionMethod = System.Security.Cryptography.Xml.EncryptedXml.XmlEncAES192Url;
                        break;
                    case 256:
                        EncryptionMethod = System.Security.Cryptography.Xml.EncryptedXml.XmlEncAES256Url;
                        break;
                }
            }

            // 设置EncryptionMethod属性
            EData.EncryptionMethod = new System.Security.Cryptography.Xml.EncryptionMethod(EncryptionMethod);

            // 将加密后的数据放入这个EncryptedData对象的CipherData元素中
            EData.CipherData.CipherValue = EncryptedElement;

            //替换XML元素
            System.Security.Cryptography.Xml.EncryptedXml.ReplaceElement(EElement, EData, false);
        }
        /// <summary>
        /// enc解密
        /// </summary>
        private void Decrypt(System.Xml.XmlDocument Doc, System.Security.Cryptography.SymmetricAlgorithm Alg)
        {
            // Only the first EncryptedData element is handled. If there is none, EEElement is null
            // and LoadXml throws.
            System.Xml.XmlElement EEElement = Doc.GetElementsByTagName("EncryptedData")[0] as System.Xml.XmlElement;
            System.Security.Cryptography.Xml.EncryptedData EData = new System.Security.Cryptography.Xml.EncryptedData();
            EData.LoadXml(EEElement);
            System.Security.Cryptography.Xml.EncryptedXml eXml = new System.Security.Cryptography.Xml.EncryptedXml();
            // EncryptedXml keeps the IV in front of the cipher bytes, so only the key has to match
            // the one Encrypt used. ReplaceData then parses the bytes back into XML in place of
            // the EncryptedData element.
            byte[] DecryptedElement = eXml.DecryptData(EData, Alg);
            eXml.ReplaceData(EEElement, DecryptedElement);

        }
        /// <summary>
        /// enc文件加密
        /// </summary>
        public System.Xml.XmlDocument FileEncryption(System.Xml.XmlDocument xmlDoc)
        {
            System.Security.Cryptography.RijndaelManaged Key = new System.Security.Cryptography.RijndaelManaged();   //使用Rijndael加密算法
            // Encoding.Unicode gives two bytes per character, so the key size in bits is sixteen
            // times the string length. It must come to 128, 192 or 256, or setting Key throws.
            byte[] key = System.Text.Encoding.Unicode.GetBytes("KEY_PLACEHOLDER_");
            Key.Key = key;
            xmlDoc.PreserveWhitespace = true;   //加载XML文档时是否保留空白内容
            // Encrypt passes false for content-only, so the whole element, tag included, is
            // replaced by EncryptedData. A document with no data element makes the call fail.
            Encrypt(xmlDoc, "data", Key);  //Encrypt方法对xml文档的"data"节加密
            // After Clear the key object cannot be reused, so each call builds its own.
            Key.Clear();  //释放Key对象关联的所有非托管资源
            return xmlDoc;
        }
        /// <summary>
        /// enc文件解密
        /// </summary>
        public System.Xml.XmlDocument FileDcryption(System.Xml.XmlDocument xmlDoc)
        {
            System.Security.Cryptography.RijndaelManaged Key = new System.Security.Cryptography.RijndaelManaged();   //使用Rijndael加密算法
            byte[] key = System.Text.Encoding.Unicode.GetBytes("KEY_PLACEHOLDER_");
            Key.Key = key;
            xmlDoc.PreserveWhitespace = true;   //加载XML文档时是否保留空白内容
            Decrypt(xmlDoc, Key);  //Decrypt方法对xml文档的EncryptedData节解密
            Key.Clear();  //释放Key对象关联的所有非托管资源
            return xmlDoc;
        }
    }

}
