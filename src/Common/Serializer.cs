/*
 * Converts objects of type T to and from JSON, through JavaScriptSerializer, and XML, through
 * XmlSerializer, with files, strings, streams and byte arrays as the stored forms. The class has
 * no fields, so calls share no state and each call builds its own serializer. The XML byte path is
 * layered: SaveToByteArray drains SaveToMemoryStream, and SaveToString(T, Encoding) decodes those
 * bytes. On the way back, ReadFromByteArray wraps bytes in a stream for ReadFromStream.
 * ReadFromFile first reads through a plain StreamReader and, on any failure, retries with
 * ReadComplexObjectFromFile, which reads the file as text and hands UTF-8 bytes to the serializer.
 */
using System;
using System.IO;
using System.Security;
using System.Data;
using System.Xml.Serialization;



namespace RALRIZA.Common
{
	/// <summary>
	/// 把类型进行序列化的基本类。
	/// </summary>
    /// <exception cref="IOException">当序列化操作受到I/O错误的影响时发生此异常</exception> 
    public class Serializer<T>
    {
        #region JSon
        /// <summary>
        /// Uses the serializer's default MaxJsonLength, so output beyond that limit makes Serialize
        /// throw; SaveToJSonFile raises the limit to int.MaxValue instead.
        /// </summary>
        public static string SaveToJson(T input)
        {
            System.Web.Script.Serialization.JavaScriptSerializer jsonSerializer = new System.Web.Script.Serialization.JavaScriptSerializer();

            return jsonSerializer.Serialize(input);
        }
        public static void SaveToJSonFile(T objectToSerialize, string fileName)
        {
            System.Web.Script.Serialization.JavaScriptSerializer jsonSerializer = new System.Web.Script.Serialization.JavaScriptSerializer()
                { MaxJsonLength = int.MaxValue };
            // The whole text is built before the file is opened, so a serialization failure leaves
            // an existing file untouched.
            string jsonText = jsonSerializer.Serialize(objectToSerialize);

            // Encoding.UTF8 writes a byte order mark first, and ReadJSonFromFile detects and skips
            // it; the false argument replaces any existing file rather than appending.
            using (TextWriter textWriter = new StreamWriter(fileName, false, System.Text.Encoding.UTF8))
            {
                textWriter.Write(jsonText);
            }
        }
        #endregion

        #region 序列化到xml文件
        /// <summary>
		/// 把对象序列化并保存为XML文件，从而实现对象的持久保存。
		/// </summary>
		/// <param name="objectToSerialize">需要被序列化和保存的对象示例</param>
		/// <param name="XMLFileName">保存的XML文件全名</param>
        /// <param name="ComplexObjectUnicodeSupport">是否支持复杂unicode编码或节点属性</param>
        /// <exception cref="InvalidOperationException">当对象中存在子节点无法序列化时发生</exception>
        ///<exception cref="SecurityException">序列化类型中缺少所需的权限时发生。 </exception>
        /// <exception cref="FileNotFoundException">文件没找到时发生此异常</exception>
        /// <exception cref="IOException">当序列化操作受到I/O错误的影响时发生此异常</exception> 
        public static void SaveToFile(T objectToSerialize, string XMLFileName, bool ComplexObjectUnicodeSupport)
        {
            // When ComplexObjectUnicodeSupport is false, the file is overwritten with the writer's
            // default encoding. When it is true, the XML is written as UTF-8, also overwriting the
            // file.
            if (!ComplexObjectUnicodeSupport)
            {
                // The serializer is built before the file is opened, so a T that XmlSerializer
                // rejects fails with the file untouched, while a failure inside Serialize comes
                // after the StreamWriter has already truncated the file.
                XmlSerializer serializer = new XmlSerializer(typeof(T));
                // The using block closes the file even when Serialize throws.
                using (TextWriter textWriter = new StreamWriter(XMLFileName))
                    serializer.Serialize(textWriter, objectToSerialize);
            }
            else
                SaveComplexObjectToFile(objectToSerialize, XMLFileName);
        }

        /// <summary>
        /// 支持含有自定义unicode编码的属性值的序列化
        /// </summary>
        public static void SaveComplexObjectToFile(T objectToSerialize, string path)
        {
            string result = null;
            // The whole document is collected in memory first and decoded into one string before
            // the target file is opened, so a failure in Serialize leaves that file as it was.
            System.IO.MemoryStream memoryStream = new System.IO.MemoryStream();
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            // UTF-8 without a byte order mark, so the text holds none; the StreamWriter below
            // writes one.
            System.Xml.XmlTextWriter xmlTextWriter = new System.Xml.XmlTextWriter(memoryStream, new System.Text.UTF8Encoding(false));
            serializer.Serialize(xmlTextWriter, objectToSerialize);
            // BaseStream is the memoryStream above; ToArray copies every written byte whatever the
            // current Position, and decoding as UTF-8 matches the writer's encoding.
            result = UTF8ByteArrayToString(((System.IO.MemoryStream)xmlTextWriter.BaseStream).ToArray());
                // With a null or empty path the XML is built and then dropped, with no error
                // raised.
                if (!string.IsNullOrEmpty(path))
                {
                    // The second argument is false, so a repeated save replaces the file.
                    using (StreamWriter sw = new StreamWriter(path, false, System.Text.Encoding.UTF8))
                    {
                        // WriteLine adds a line terminator after the root element; trailing
                        // whitespace after the root is allowed in XML, so the readers below still
                        // accept the file.
                        sw.WriteLine(result);
                        sw.Close();
                    }
                }
        }
        #endregion

        #region 序列化到string对象(字符串)
        /// <summary>
		/// 把对象序列化并返回相应的字符串
		/// </summary>
		/// <param name="objectToSerialize">需要被序列化的对象实例</param>
        /// <param name="DataStringOfSerializeObject">序列化字符串</param>
        /// <param name="utf8">字符串是否支持unicode编码</param>
        /// <exception cref="InvalidOperationException">当对象中存在子节点无法序列化时发生此异常</exception>
        public void SaveToString(T objectToSerialize, out string DataStringOfSerializeObject,bool utf8)
        {
            DataStringOfSerializeObject = null;
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            // With utf8 set, the declaration and the bytes come from a UTF-8 XmlTextWriter that
            // writes no byte order mark, so the string starts at the declaration. Without it, the
            // StringWriter overload is used, and that one reports the string's own encoding in
            // the declaration.
            if (utf8)
            {
                MemoryStream tmpStream = new MemoryStream();
                System.Xml.XmlTextWriter xmlTextWriter = new System.Xml.XmlTextWriter(tmpStream, new System.Text.UTF8Encoding(false));
                serializer.Serialize(xmlTextWriter, objectToSerialize);
                DataStringOfSerializeObject = Serializer<T>.UTF8ByteArrayToString(tmpStream.ToArray());
            }
            else
            {
                // Resolves to the static two-argument overload, because no bool is passed; that
                // overload builds its own serializer.
                Serializer<T>.SaveToString(objectToSerialize, out DataStringOfSerializeObject);
            }
        }
		/// <summary>
		/// 把对象序列化并返回相应的字符串
		/// </summary>
		/// <param name="objectToSerialize">需要被序列化的对象实例</param>
        /// <param name="DataStringOfSerializeObject">序列化字符串</param>
        /// <exception cref="InvalidOperationException">当对象中存在子节点无法序列化时发生此异常</exception>
        public static void SaveToString(T objectToSerialize, out string DataStringOfSerializeObject)
		{
			XmlSerializer serializer = new XmlSerializer(typeof(T));
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			// StringWriter reports UTF-16 as its Encoding, so the declaration reads utf-16 even if
			// the caller later stores the string in another encoding.
			TextWriter textWriter = new StringWriter(sb);
			serializer.Serialize(textWriter, objectToSerialize);
			textWriter.Close();
			DataStringOfSerializeObject = sb.ToString();
		}

        /// <summary>
        /// 把对象序列化成指定编码的字符串
        /// </summary>
        public static string SaveToString(T objectToSerialize, System.Text.Encoding encoding)
        {
            byte[] Buffer = SaveToByteArray(objectToSerialize);
            // A null encoding falls back to UTF-8, the encoding the bytes are written in. The
            // one-argument overload always takes this path.
            if (null == encoding) encoding = System.Text.Encoding.UTF8;
            // The encoding only decodes the bytes; nothing is re-encoded, so the declaration text
            // stays exactly as the serializer wrote it.
            return encoding.GetString(Buffer);
        }

        public static string SaveToString(T objectToSerialize)
        {
            // The null literal binds to the Encoding overload, because the other two-argument
            // overload needs an out argument.
            return SaveToString(objectToSerialize, null);
        }
		#endregion

		#region 序列化到Stream对象(流)
		/// <summary>
		/// 把对象序列化并返回相应的流
		/// </summary>
		/// <param name="objectToSerialize">需要被序列化的对象实例</param>
        /// <param name="DataStreamOfSerializeObject">序列化流</param>
        /// <exception cref="InvalidOperationException">当对象中存在子节点无法序列化时发生此异常</exception>
        public static void SaveToStream(T objectToSerialize, ref Stream DataStreamOfSerializeObject)
		{
			XmlSerializer serializer = new XmlSerializer(typeof(T));
			// Writing starts at the stream's current position, and the stream is left open and
			// positioned after the XML; the parameter is never reassigned, so ref changes nothing
			// for the caller's variable.
			serializer.Serialize(DataStreamOfSerializeObject, objectToSerialize);
		}

		/// <summary>
		/// 把对象序列化并返回相应的MemoryStream(MemoryStream是Stream类的子类，提供对存储在内存中数据流的读写的方法和属性)
		/// </summary>
		/// <param name="objectToSerialize">需要被序列化的对象实例</param>
        /// <returns>内存流</returns>
        /// <exception cref="InvalidOperationException">当对象中存在子节点无法序列化时发生此异常</exception>
        public static System.IO.MemoryStream SaveToMemoryStream(T objectToSerialize)
		{
			XmlSerializer serializer = new XmlSerializer(typeof(T));
			MemoryStream memoryStream = new MemoryStream();
			serializer.Serialize(memoryStream, objectToSerialize);
			// The returned stream's Position is at its end and the caller owns it; SaveToByteArray
			// rewinds it before reading, and ReadFromStream rewinds any stream itself.
			return memoryStream;
		}

		/// <summary>
		/// 把对象序列化并返回相应的字节数组
		/// </summary>
		/// <param name="objectToSerialize">需要被序列化的对象实例</param>
        /// <returns>字节数组</returns>
        /// <exception cref="InvalidOperationException">当对象中存在子节点无法序列化时发生此异常</exception>
        public static byte[] SaveToByteArray(T objectToSerialize)
		{
            MemoryStream memoryStream = SaveToMemoryStream(objectToSerialize);
            // Without the rewind, Read would start at the end, return 0 and leave the array all
            // zeros.
            memoryStream.Position = 0;
			byte[] DataByteOfSerializeObject = new byte[memoryStream.Length];
			// For a MemoryStream a single Read returns every remaining byte, so one call fills the
			// array; for example, a 120-byte document gives Length 120, and Read returns 120.
			memoryStream.Read(DataByteOfSerializeObject, 0, DataByteOfSerializeObject.Length);
			memoryStream.Close();
			return DataByteOfSerializeObject;
		}
        /// <summary>
        /// GetString keeps a byte order mark as a leading U+FEFF character; the callers'
        /// XmlTextWriters use UTF8Encoding(false), so none is present. Invalid byte sequences
        /// become U+FFFD rather than throwing.
        /// </summary>
        private static string UTF8ByteArrayToString(byte[] characters)
        {
            System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
            string constructedString = encoding.GetString(characters);
            return constructedString;
        }
        
        private static Byte[] StringToUTF8ByteArray(string pXmlString)
        {
            System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
            Byte[] byteArray = encoding.GetBytes(pXmlString);
            return byteArray;
        }
        #endregion

        #region 从对象中反序列化对象

        /// <summary>
        /// MaxJsonLength is raised to int.MaxValue; deserializing to object yields the serializer's
        /// generic shapes, such as a string-keyed dictionary for a JSON object, rather than a T.
        /// </summary>
        public static object ReadDynamicFromJsonString(string DataStringOfSerializeObject)
        {
            return new System.Web.Script.Serialization.JavaScriptSerializer()
             { MaxJsonLength = int.MaxValue }.Deserialize<object>(DataStringOfSerializeObject);
        }

        /// <summary>
        /// Keeps the default MaxJsonLength, so an input longer than that limit throws here, while
        /// ReadJSonFromFile and ReadDynamicFromJsonString raise the limit to int.MaxValue.
        /// </summary>
        public static T ReadFromJsonString(string DataStringOfSerializeObject)
        {
            System.Web.Script.Serialization.JavaScriptSerializer jsonSerializer = new System.Web.Script.Serialization.JavaScriptSerializer();
            return jsonSerializer.Deserialize<T>(DataStringOfSerializeObject);
        }

        public static T ReadJSonFromFile(string fileName)
        {
            System.Web.Script.Serialization.JavaScriptSerializer jsonSerializer = new System.Web.Script.Serialization.JavaScriptSerializer()
                { MaxJsonLength = int.MaxValue };
            // StreamReader detects a leading byte order mark, such as the one SaveToJSonFile
            // writes, and skips it before ReadToEnd.
            using (TextReader textReader = new StreamReader(fileName, System.Text.Encoding.UTF8))
            {
                string jsonText = textReader.ReadToEnd();
                return jsonSerializer.Deserialize<T>(jsonText);
            }
        }
        /// <summary>
        /// Same read as ReadJSonFromFile, but the result is untyped and the serializer keeps its
        /// default MaxJsonLength.
        /// </summary>
        public static object ReadJSonFromFile2(string fileName)
        {
            System.Web.Script.Serialization.JavaScriptSerializer jsonSerializer = new System.Web.Script.Serialization.JavaScriptSerializer();
            using (TextReader textReader = new StreamReader(fileName, System.Text.Encoding.UTF8))
            {
                string jsonText = textReader.ReadToEnd();
                return jsonSerializer.Deserialize<object>(jsonText);
            }
        }
        /// <summary>
        /// 从XML文件中把对象反序列化并返回此对象
        /// </summary>
        /// <param name="objectToDeserialize">需要反序列化成的对象实例</param>
        /// <param name="XMLFileName">XML文件全名</param>
        /// <exception cref="InvalidOperationException">当对象中存在子节点无法序列化时发生此异常</exception>
        /// <exception cref="SecurityException">序列化类型中缺少所需的权限时发生。 </exception>
        /// <exception cref="FileNotFoundException">文件没找到时发生此异常</exception>
        /// <exception cref="IOException">当序列化操作受到I/O错误的影响时发生此异常</exception> 
        public static void ReadFromFile(ref T objectToDeserialize, string XMLFileName)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            // Without an explicit encoding the reader detects a byte order mark and otherwise
            // decodes as UTF-8; reading XML from a TextReader ignores the declaration's encoding
            // attribute.
            TextReader textReader = new StreamReader(XMLFileName);
            try
            {
                // The ref variable is assigned only after Deserialize returns, so on any exception
                // the caller's object keeps its previous value.
                objectToDeserialize = (T)serializer.Deserialize(textReader);
            }
            finally
            {
                textReader.Close();
            }
        }
        /// <summary>
        /// 从XML文件中把对象反序列化并返回此对象
        /// </summary>
        /// <param name="XMLFileName">XML文件全名</param>
        /// <exception cref="InvalidOperationException">当对象中存在子节点无法序列化时发生此异常</exception>
        /// <exception cref="SecurityException">序列化类型中缺少所需的权限时发生。 </exception>
        /// <exception cref="FileNotFoundException">文件没找到时发生此异常</exception>
        /// <exception cref="IOException">当序列化操作受到I/O错误的影响时发生此异常</exception> 
        public static T ReadFromFile(string XMLFileName)
        {
            TextReader textReader = null;
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(T));
                // Any exception in this first attempt, including a missing file, sends control to
                // the fallback below.
                textReader = new StreamReader(XMLFileName);

                T objectToDeserialize = (T)serializer.Deserialize(textReader);
                return objectToDeserialize;
            }
            catch 
            {
                    try
                    {
                        // The fallback opens the file again while textReader may still be open;
                        // both opens allow shared reading, and finally closes textReader after the
                        // fallback returns or throws.
                        return  ReadComplexObjectFromFile(XMLFileName);
                    }
                    catch
                    {
                        // Rethrows the fallback's exception, so the caller sees that one and the
                        // first attempt's exception is discarded; a missing file still surfaces as
                        // FileNotFoundException.
                        throw;
                    }
            }
            finally
            {
                if (null != textReader) textReader.Close();
            }
        }

        public static T ReadComplexObjectFromFile(string XMLFileName)
        {
            string xmlText ;
            // ReadToEnd decodes with byte order mark detection and UTF-8 otherwise; the text is
            // then re-encoded with Encoding.UTF8.GetBytes, which adds no byte order mark.
            using (var loFile = File.OpenRead(XMLFileName))
            {
                using (var sr = new StreamReader(loFile))
                {
                    xmlText=sr.ReadToEnd();
                }
            }

            // Reading from a Stream lets the XML reader pick the encoding from the bytes and the
            // declaration, unlike the TextReader path in ReadFromFile.
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            System.IO.MemoryStream tmpStream 
            = new System.IO.MemoryStream(System.Text.Encoding.UTF8.GetBytes(xmlText));

            // The MemoryStream starts at position 0, so Deserialize reads the whole document.
            return (T)serializer.Deserialize(tmpStream);
        }

        /// <summary>
        /// 把字符串反序列化成相应的对象
        /// </summary>
        /// <param name="DataStringOfSerializeObject">序列化字符串</param>
        /// <param name="objectToDeserialize">反序列化得到的对象实例</param>
        /// <exception cref="InvalidOperationException">当对象中存在子节点无法序列化时发生此异常</exception>
        public static void ReadFromString(ref T objectToDeserialize, string DataStringOfSerializeObject)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            // StringReader throws ArgumentNullException for a null string before the try block; on
            // a deserialization failure the ref variable keeps its previous value.
            TextReader textReader = new StringReader(DataStringOfSerializeObject);
            try
            {
                objectToDeserialize = (T)serializer.Deserialize(textReader);
            }
            finally
            {
                if (null != textReader)
                    textReader.Close();
            }
        }
        /// <summary>
        /// 把字符串反序列化成相应的对象
        /// </summary>
        /// <param name="DataStringOfSerializeObject">序列化字符串</param>
        /// <exception cref="InvalidOperationException">当对象中存在子节点无法序列化时发生此异常</exception>
        public static T ReadFromString(string DataStringOfSerializeObject)
        {
            T objectToDeserialize
                = default(T);
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            // Reading from a string ignores the declaration's encoding, so output from either
            // SaveToString path, whether it declares utf-16 or utf-8, parses here.
            TextReader textReader = new StringReader(DataStringOfSerializeObject);
            try
            {
                objectToDeserialize = (T)serializer.Deserialize(textReader);
            }
            finally
            {
                textReader.Close();
            }
            return objectToDeserialize;
        }
        /// <summary>
        /// 把流反序列化成相应的对象
        /// </summary>
        /// <param name="DataStreamOfSerializeObject">序列化流</param>
        /// <exception cref="InvalidOperationException">当对象中存在子节点无法序列化时发生此异常</exception>
        public static T ReadFromStream(System.IO.Stream DataStreamOfSerializeObject)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            // Setting Position requires a seekable stream, or NotSupportedException is thrown;
            // reading always starts at offset 0 whatever the caller's position, and the stream is
            // left open.
            DataStreamOfSerializeObject.Position = 0;
            T objectToDeserialize = (T)serializer.Deserialize(DataStreamOfSerializeObject);
            return objectToDeserialize;
        }

        /// <summary>
        /// 把字节数组反序列化成相应的对象
        /// </summary>
        /// <param name="DataOfSerializeObject">序列化的字节数组</param>
        /// <exception cref="InvalidOperationException">当对象中存在子节点无法序列化时发生此异常</exception>
        public static T ReadFromByteArray(byte[] DataOfSerializeObject)
        {
            // The MemoryStream wraps the array without copying it; a null array makes the
            // constructor throw ArgumentNullException.
            MemoryStream memoryStream = new MemoryStream(DataOfSerializeObject);
            return ReadFromStream(memoryStream);
        }
        #endregion
    }
}
