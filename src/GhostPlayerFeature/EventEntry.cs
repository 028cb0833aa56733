using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace GhostPlayerFeature
{
    /// <summary>
    /// A structure that holds single event
    /// </summary>
    public struct EventEntry
    {
        /// <summary>
        /// A type which stored in entry.
        /// </summary>
        public enum EntryType
        {
            Int,
            Double,
            Vector2,
            Vector3,
            Vector4,
            String,
            None,
            Quaternion,
            Bool
        }

        // These memebers are readonly, value of them can be changed throgh method which
        // creates a new instance, or through deserialization code.
        public readonly float time;
        public readonly string eventName;
        public readonly bool valueStream;
        
        // Magic number is used to ensure that binary data is serialized by this class
        private const uint k_Magic = 3857099385u;
        
        // Unfortunately C# does not suppot union so what we have is waste of memory
        // to keep all fields independent.
        private int m_IntValue;
        private double m_DoubleValue;
        private Vector2 m_Vector2Value;
        private Vector3 m_Vector3Value;
        private Vector4 m_Vector4Value;
        private string m_StringValue;
        private bool m_BoolValue;
        private Quaternion m_QuaternionValue;

        private EntryType m_EntryType;

        /// <summary>
        /// Creates an entry with the given time, name and stream flag.
        /// </summary>
        private EventEntry(float time, string eventName, bool valueStream) : this()
        {
            this.time = time;
            this.eventName = eventName;
            this.valueStream = valueStream;
            this.m_IntValue = 0;
            this.m_DoubleValue = 0;
            this.m_Vector2Value = new Vector2();
            this.m_Vector3Value = new Vector3();
            this.m_Vector4Value = new Vector4();
            this.m_StringValue = null;
            this.m_BoolValue = false;
            this.m_QuaternionValue = new Quaternion();
            this.m_EntryType = EntryType.Int;
        }

        /// <summary>
        /// Gets the type of the value stored within this entry.
        /// </summary>
        public EntryType valueType
        {
            get { return m_EntryType; }
        }

        /// <summary>
        /// Gets the stored value within this entry. Value must be type of int.
        /// </summary>
        /// <exception cref="InvalidOperationException">
        /// The exception is thrown when 'valueType' property is not EntryType.Int</exception>
        public int valueInt
        {
            get
            {
                ThrowIfNotValidType(EntryType.Int);
                return m_IntValue;
            }
        }
        
        /// <summary>
        /// Gets the stored value within this entry. Value must be type of double.
        /// </summary>
        /// <exception cref="InvalidOperationException">
        /// The exception is thrown when 'valueType' property is not EntryType.Double</exception>
        public double valueDouble
        {
            get
            {
                ThrowIfNotValidType(EntryType.Double);
                return m_DoubleValue;
            }
        }
        
        /// <summary>
        /// Gets the stored value within this entry. Value must be type of string.
        /// </summary>
        /// <exception cref="InvalidOperationException">
        /// The exception is thrown when 'valueType' property is not EntryType.String</exception>
        public string valueString
        {
            get
            {
                ThrowIfNotValidType(EntryType.String);
                return m_StringValue;
            }
        }

        /// <summary>
        /// Gets the stored value within this entry. Value must be type of Vector2.
        /// </summary>
        /// <exception cref="InvalidOperationException">
        /// The exception is thrown when 'valueType' property is not EntryType.Vector2</exception>
        public Vector2 valueVector2
        {
            get
            {
                ThrowIfNotValidType(EntryType.Vector2);
                return m_Vector2Value;
            }
        }
        
        /// <summary>
        /// Gets the stored value within this entry. Value must be type of Vector3.
        /// </summary>
        /// <exception cref="InvalidOperationException">
        /// The exception is thrown when 'valueType' property is not EntryType.Vector3</exception>
        public Vector3 valueVector3
        {
            get
            {
                ThrowIfNotValidType(EntryType.Vector3);
                return m_Vector3Value;
            }
        }
        
        /// <summary>
        /// Gets the stored value within this entry. Value must be type of Vector4.
        /// </summary>
        /// <exception cref="InvalidOperationException">
        /// The exception is thrown when 'valueType' property is not EntryType.Vector4</exception>
        public Vector4 valueVector4
        {
            get
            {
                ThrowIfNotValidType(EntryType.Vector4);
                return m_Vector4Value;
            }
        }

        /// <summary>
        /// Gets the stored value within this entry. Value must be type of Quaternion.
        /// </summary>
        /// <exception cref="InvalidOperationException">
        /// The exception is thrown when 'valueType' property is not EntryType.Quaternion</exception>
        public Quaternion valueQuaternion
        {
            get
            {
                ThrowIfNotValidType(EntryType.Quaternion);
                return m_QuaternionValue;
            }
        }

        /// <summary>
        /// Gets the stored value within this entry. Value must be type of bool.
        /// </summary>
        /// <exception cref="InvalidOperationException">
        /// The exception is thrown when 'valueType' property is not EntryType.Bool</exception>
        public bool valueBool
        {
            get
            {
                ThrowIfNotValidType(EntryType.Bool);
                return m_BoolValue;
            }
        }
        
        internal static EventEntry Create(float time, string eventName, int value)
        {
            return new EventEntry(time, eventName, false)
            {
                m_EntryType = EntryType.Int,
                m_IntValue = value
            };
        }

        internal static EventEntry Create(float time, string eventName, double value)
        {
            return new EventEntry(time, eventName, false)
            {
                m_EntryType = EntryType.Double,
                m_DoubleValue = value
            };
        }

        internal static EventEntry Create(float time, string eventName, string value)
        {
            return new EventEntry(time, eventName, false)
            {
                m_EntryType = EntryType.String,
                m_StringValue = value
            };
        }

        internal static EventEntry Create(float time, string eventName, Vector2 value, bool stream)
        {
            return new EventEntry(time, eventName, stream)
            {
                m_EntryType = EntryType.Vector2,
                m_Vector2Value = value
            };
        }

        internal static EventEntry Create(float time, string eventName, Vector3 value, bool stream)
        {
            return new EventEntry(time, eventName, stream)
            {
                m_EntryType = EntryType.Vector3,
                m_Vector3Value = value
            };

        }

        internal static EventEntry Create(float time, string eventName, Vector4 value, bool stream)
        {
            return new EventEntry(time, eventName, stream)
            {
                m_EntryType = EntryType.Vector4,
                m_Vector4Value = value
            };

        }

        internal static EventEntry Create(float time, string eventName, Quaternion value, bool stream)
        {
            return new EventEntry(time, eventName, stream)
            {
                m_EntryType = EntryType.Quaternion,
                m_QuaternionValue = value
            };

        }

        internal static EventEntry Create(float time, string eventName, bool value)
        {
            return new EventEntry(time, eventName, false)
            {
                m_EntryType = EntryType.Bool,
                m_BoolValue = value
            };
        }

        internal static EventEntry Create(float time, string eventName)
        {
            return new EventEntry(time, eventName, false)
            {
                m_EntryType = EntryType.None
            };
        }
        
        // Deserializes an array of events from a binary array
        internal static EventEntry[] FromByteArray(byte[] data)
        {
            using (var mem = new MemoryStream(data))
            using (var binaryReader = new BinaryReader(mem))
            {
                var magic = binaryReader.ReadUInt32();
                if (magic != k_Magic)
                {
                    Debug.LogWarning("Data has wrong fromat, cannot parse it.");
                    return new EventEntry[0];
                }

                // First read the names of the events, recorder uses optimization 
                // for storing event names.
                var namesCount = binaryReader.ReadInt32();
                var names = new string[namesCount];
                for (var i = 0; i < namesCount; i++)
                {
                    names[i] = binaryReader.ReadString();
                }

                // Read the events
                var count = binaryReader.ReadInt32();
                var result = new EventEntry[count];
                for (var i = 0; i < count; i++)
                {
                    var time = binaryReader.ReadSingle();
                    var nameIndex = binaryReader.ReadByte();
                    var stream = binaryReader.ReadBoolean();
                    if (nameIndex >= names.Length)
                    {
                        Debug.LogWarning("Event has wrong index.");
                        return new EventEntry[0];
                    }
                    
                    // Create the entry and assign the the event type
                    result[i] = new EventEntry(time, names[nameIndex], stream)
                    {
                        m_EntryType = (EntryType) Enum.ToObject(typeof(EntryType), binaryReader.ReadInt32())
                    };

                    switch (result[i].m_EntryType)
                    {
                        case EntryType.Int: result[i].m_IntValue = binaryReader.ReadInt32(); break;
                        case EntryType.Double: result[i].m_DoubleValue = binaryReader.ReadDouble(); break;
                        case EntryType.Vector2: result[i].m_Vector2Value = new Vector2(
                            binaryReader.ReadSingle(), 
                            binaryReader.ReadSingle()); break;
                        case EntryType.Vector3: result[i].m_Vector3Value = new Vector3(
                            binaryReader.ReadSingle(),
                            binaryReader.ReadSingle(),
                            binaryReader.ReadSingle()); break;
                        case EntryType.Vector4: result[i].m_Vector4Value = new Vector4(
                            binaryReader.ReadSingle(),
                            binaryReader.ReadSingle(),
                            binaryReader.ReadSingle(),
                            binaryReader.ReadSingle()); break;
                        case EntryType.String: result[i].m_StringValue = binaryReader.ReadString(); break;
                        case EntryType.Quaternion: result[i].m_QuaternionValue = new Quaternion(
                            binaryReader.ReadSingle(),
                            binaryReader.ReadSingle(),
                            binaryReader.ReadSingle(),
                            binaryReader.ReadSingle()); break;
                        case EntryType.Bool: result[i].m_BoolValue = binaryReader.ReadBoolean(); break;
                    }
                }

                return result;
            }
        }
        
        // Serizalizes an array of events into a binary array
        internal static byte[] ToByteArray(EventEntry[] events)
        {
            using (var mem = new MemoryStream())
            using (var binaryWriter = new BinaryWriter(mem))
            {
                binaryWriter.Write(k_Magic);

                // Get all the event names and assign them recordable identifer
                var names = new Dictionary<string, byte>();
                for (var i = 0; i < events.Length; i++)
                {
                    if(!names.ContainsKey(events[i].eventName))
                    {
                        names[events[i].eventName] = (byte) names.Count;
                    }
                }
                
                if(names.Count >= 255)
                {
                    throw new InvalidOperationException("Recorded data can hold only up to 256 unique events names.");
                }

                // Cache the names in an array
                var namesArray = new string[names.Count];
                foreach(var kvp in names)
                {
                    namesArray[kvp.Value] = kvp.Key;
                }
                
                binaryWriter.Write(namesArray.Length);
                for(var i=0; i<namesArray.Length; i++)
                {
                    binaryWriter.Write(namesArray[i]);
                }
                
                // Write the events
                binaryWriter.Write(events.Length);
                for (var i = 0; i < events.Length; i++)
                {
                    binaryWriter.Write(events[i].time);
                    binaryWriter.Write(names[events[i].eventName]);
                    binaryWriter.Write(events[i].valueStream);
                    binaryWriter.Write((int)events[i].m_EntryType);
                    switch (events[i].m_EntryType)
                    {
                        case EntryType.Int: binaryWriter.Write(events[i].m_IntValue); break;
                        case EntryType.Double: binaryWriter.Write(events[i].m_DoubleValue); break;
                        case EntryType.Vector2:
                            binaryWriter.Write(events[i].m_Vector2Value.x);
                            binaryWriter.Write(events[i].m_Vector2Value.y);
                            break;
                        case EntryType.Vector3:
                            binaryWriter.Write(events[i].m_Vector3Value.x);
                            binaryWriter.Write(events[i].m_Vector3Value.y);
                            binaryWriter.Write(events[i].m_Vector3Value.z);
                            break;
                        case EntryType.Vector4:
                            binaryWriter.Write(events[i].m_Vector4Value.x);
                            binaryWriter.Write(events[i].m_Vector4Value.y);
                            binaryWriter.Write(events[i].m_Vector4Value.z);
                            binaryWriter.Write(events[i].m_Vector4Value.w);
                            break;
                        case EntryType.String: binaryWriter.Write(events[i].m_StringValue); break;
                        case EntryType.Quaternion:
                            binaryWriter.Write(events[i].m_QuaternionValue.x);
                            binaryWriter.Write(events[i].m_QuaternionValue.y);
                            binaryWriter.Write(events[i].m_QuaternionValue.z);
                            binaryWriter.Write(events[i].m_QuaternionValue.w);
                            break;
                        case EntryType.Bool: binaryWriter.Write(events[i].m_BoolValue); break;
                    }
                }

                return mem.ToArray();
            }
        }

        // Linearly interpolates between two events to the current time.
        internal static EventEntry Lerp(EventEntry a, EventEntry b, float currentTime)
        {
            if (a.m_EntryType != b.m_EntryType)
            {
                throw new ArgumentException("a and b must contain object of the same type");
            }
            
            if(a.eventName != b.eventName)
            {
                throw new ArgumentException("a and b must have must have same event name");
            }

            if (a.time >= b.time)
            {
                return b;
            }
            
            var realTime = (currentTime - a.time) / (b.time - a.time);
            if (realTime < 0f || realTime > 1f)
            {
                throw new ArgumentException("currentTime must be between 0 and 1 inclusive");
            }

            switch (a.m_EntryType)
            {
                case EntryType.Vector2:
                    return Create(currentTime, a.eventName, 
                        Vector2.Lerp(a.m_Vector2Value, b.m_Vector2Value, realTime), true);
                case EntryType.Vector3:
                    return Create(currentTime, a.eventName, 
                        Vector3.Lerp(a.m_Vector3Value, b.m_Vector3Value, realTime), true);
                case EntryType.Vector4:
                    return Create(currentTime, a.eventName,
                        Vector4.Lerp(a.m_Vector4Value, b.m_Vector4Value, realTime), true);
                case EntryType.Quaternion:
                    return Create(currentTime, a.eventName, 
                        Quaternion.Lerp(a.m_QuaternionValue, b.m_QuaternionValue, realTime), true);
                default:
                    throw new NotSupportedException();
            }
        }
        
        // Makes a copy of the entry with assigned time
        internal EventEntry UpdateTime(float newTime)
        {
            return new EventEntry(newTime, eventName, valueStream)
            {
                m_IntValue = m_IntValue,
                m_DoubleValue = m_DoubleValue,
                m_Vector2Value = m_Vector2Value,
                m_Vector3Value = m_Vector3Value,
                m_Vector4Value = m_Vector4Value,
                m_StringValue = m_StringValue,
                m_QuaternionValue = m_QuaternionValue,
                m_BoolValue = m_BoolValue,
                m_EntryType = m_EntryType
            };
        }

        // Throws if type mismatch
        private void ThrowIfNotValidType(EntryType requiredType)
        {
            if (requiredType != m_EntryType)
            {
                throw new InvalidOperationException(string.Format(
                    "Cannot query value of type '{0}' from entry which holds '{1}'", requiredType, m_EntryType));
            }
        }
    }
}
