using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace GhostPlayerFeature
{
    /// <summary>
    /// Helper class which can store typed data into dictionary.
    /// </summary>
    public class ByteArrayDictionary
    {
        // Magic number is used to ensure that binary data is serialized by this class
        private const int k_ByteArrayDictionaryMagic = 1511456977;

        // Underlying dictionary
        private readonly Dictionary<string, byte[]> m_Values =
            new Dictionary<string, byte[]>();

        /// <summary>
        /// Construct a new dictionary object.
        /// </summary>
        public ByteArrayDictionary()
        {
        }

        /// <summary>
        /// Converts a byte array to a dictionary object.
        /// </summary>
        /// <param name="payload">Binary data.</param>
        /// <returns>On success returns a new dictionary object. Otherwise returns null.</returns>
        public static ByteArrayDictionary FromArray(byte[] payload)
        {
            using (var mem = new MemoryStream(payload))
            using (var binaryReader = new BinaryReader(mem))
            {
                var magic = binaryReader.ReadInt32();
                if (magic != k_ByteArrayDictionaryMagic)
                {
                    Debug.LogWarningFormat("Incompatible binary data");
                    return null;
                }

                var entriesCount = binaryReader.ReadInt32();
                var result = new ByteArrayDictionary();
                for (var index = 0; index < entriesCount; index++)
                {
                    var entryKey = binaryReader.ReadString();
                    var entryValueSize = binaryReader.ReadInt32();
                    var entryValue = binaryReader.ReadBytes(entryValueSize);

                    result.m_Values[entryKey] = entryValue;
                }

                return result;
            }
        }

        /// <summary>
        /// Checks if there is a value associated with a key.
        /// </summary>
        /// <param name="name">The key to check for.</param>
        /// <returns>Returns true if the value exist.</returns>
        public bool HasKey(string name)
        {
            return m_Values.ContainsKey(name);
        }

        /// <summary>
        /// Gets the value associated with the key.
        /// </summary>
        /// <param name="name">The key to get the value from.</param>
        /// <returns>Returns the value associated with key or null if it does not exists</returns>
        public byte[] GetArray(string name)
        {
            byte[] value;
            if (m_Values.TryGetValue(name, out value))
            {
                return value;
            }

            return null;
        }

        /// <summary>
        /// Sets the value associated with the key.
        /// </summary>
        /// <param name="name">The key to set the value to.</param>
        /// <param name="value">The value to associate with the key.</param>
        public void SetArray(string name, byte[] value)
        {
            m_Values[name] = value;
        }

        /// <summary>
        /// Gets the value associated with the key.
        /// </summary>
        /// <param name="name">The key to get a value from.</param>
        /// <param name="defaultValue">The value to return in case the dictionary doesn't contain a matching key.</param>
        /// <returns>Returns the value associated with the key, or defaultValue if dictionary doesn't not have
        /// a value associated with the key.
        /// </returns>
        public float GetFloat(string name, float defaultValue)
        {
            byte[] data;
            if (m_Values.TryGetValue(name, out data))
            {
                using (var mem = new MemoryStream(data))
                using (var binaryReader = new BinaryReader(mem))
                {
                    try
                    {
                        return binaryReader.ReadSingle();
                    }
                    catch (Exception)
                    {
                        // There is no float in the data
                    }
                }
            }

            return defaultValue;
        }

        /// <summary>
        /// Sets the value associated with the key.
        /// </summary>
        /// <param name="name">The key to set the value to.</param>
        /// <param name="value">The value to associate with the key.</param>
        public void SetFloat(string name, float value)
        {
            using (var mem = new MemoryStream())
            using (var binaryWriter = new BinaryWriter(mem))
            {
                binaryWriter.Write(value);
                binaryWriter.Flush();

                m_Values[name] = mem.ToArray();
            }
        }

        /// <summary>
        /// Gets the value associated with the key.
        /// </summary>
        /// <param name="name">The key to get a value from.</param>
        /// <param name="defaultValue">The value to return in case the dictionary doesn't contain a matching key.</param>
        /// <returns>Returns the value associated with the key, or defaultValue if dictionary doesn't not have
        /// a value associated with the key.
        /// </returns>
        public int GetInt(string name, int defaultValue)
        {
            byte[] data;
            if (m_Values.TryGetValue(name, out data))
            {
                using (var mem = new MemoryStream(data))
                using (var binaryReader = new BinaryReader(mem))
                {
                    try
                    {
                        return binaryReader.ReadInt32();
                    }
                    catch (Exception)
                    {
                        // There is no int in the data
                    }
                }
            }

            return defaultValue;
        }

        /// <summary>
        /// Sets the value associated with the key.
        /// </summary>
        /// <param name="name">The key to set the value to.</param>
        /// <param name="value">The value to associate with the key.</param>
        public void SetInt(string name, int value)
        {
            using (var mem = new MemoryStream())
            using (var binaryWriter = new BinaryWriter(mem))
            {
                binaryWriter.Write(value);
                binaryWriter.Flush();

                m_Values[name] = mem.ToArray();
            }
        }

        /// <summary>
        /// Gets the value associated with the key.
        /// </summary>
        /// <param name="name">The key to get a value from.</param>
        /// <param name="defaultValue">The value to return in case the dictionary doesn't contain a matching key.</param>
        /// <returns>Returns the value associated with the key, or defaultValue if dictionary doesn't not have
        /// a value associated with the key.
        /// </returns>
        public string GetString(string name, string defaultValue)
        {
            byte[] data;
            if (m_Values.TryGetValue(name, out data))
            {
                using (var mem = new MemoryStream(data))
                using (var binaryReader = new BinaryReader(mem))
                {
                    try
                    {
                        return binaryReader.ReadString();
                    }
                    catch (Exception)
                    {
                        // There is no string in the data
                    }
                }
            }

            return defaultValue;
        }

        /// <summary>
        /// Sets the value associated with the key.
        /// </summary>
        /// <param name="name">The key to set the value to.</param>
        /// <param name="value">The value to associate with the key.</param>
        public void SetString(string name, string value)
        {
            using (var mem = new MemoryStream())
            using (var binaryWriter = new BinaryWriter(mem))
            {
                binaryWriter.Write(value);
                binaryWriter.Flush();

                m_Values[name] = mem.ToArray();
            }
        }

        /// <summary>
        /// Converts the dictionary to byte array.
        /// </summary>
        /// <returns>Returns byte array with serialized content of the dictionary</returns>
        public byte[] ToArray()
        {
            using (var mem = new MemoryStream())
            using (var binaryWriter = new BinaryWriter(mem))
            {
                binaryWriter.Write(k_ByteArrayDictionaryMagic);

                binaryWriter.Write(m_Values.Count);

                foreach (var entry in m_Values)
                {
                    binaryWriter.Write(entry.Key);
                    binaryWriter.Write(entry.Value.Length);
                    binaryWriter.Write(entry.Value);
                }

                binaryWriter.Flush();

                return mem.ToArray();
            }
        }
    }
}
