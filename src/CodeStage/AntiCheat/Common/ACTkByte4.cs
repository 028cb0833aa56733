using UnityEngine;
using System;

namespace CodeStage.AntiCheat.Common
{
	/// <summary>
	/// Represents 4 bytes.
	/// </summary>
	[Serializable]
    public struct ACTkByte4
    {
        /// <summary>
        /// Byte.
        /// </summary>
        public byte b1, b2, b3, b4;
    }
}
