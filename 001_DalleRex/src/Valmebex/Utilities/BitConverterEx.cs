/*
 * Copies values between byte arrays and the public fields of an object, and reads or writes bit
 * fields packed inside integers. GetBytes and ToObject walk the fields by reflection in the order
 * GetFields returns them. Each field gets Marshal.SizeOf bytes at a running offset from
 * iStartIndex, and only Single, Int32 and UInt32 fields are handled. GetBitField picks a byte,
 * word or double-word width from the bit count and hands off to GetIntBitField, which masks,
 * shifts and optionally sign-extends. The SetBitFlag overloads all widen to UInt32, then clear and
 * OR a field in place.
 */
using System;
using System.Text;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Valmebex.Utilities
{
    public class BitConverterEx
    {

        /// <summary>
        /// Values are widths in bytes; GetIntBitField multiplies them by 8 to get bits.
        /// </summary>
        private enum IntType : int { Byte = 1, Word = 2, DWord = 4 };

        #region Byte arrays to class and restore

        /// <summary>
        /// Writes each field into arBytes and returns the bytes written. For fields int a then
        /// float b, a lands at offsets 0 to 3 and b at 4 to 7, and the result is 8. Byte order is
        /// BitConverter's, which follows the machine's endianness. An unsupported field type
        /// throws, and fields written before it stay written.
        /// </summary>
        public static int GetBytes(
            ref Object objObject, 
            byte[] arBytes, 
            int     iStartIndex
        )
        {

            int iPos   = 0;
            Byte[] arB = null;

            FieldInfo[] arFields = objObject.GetType().GetFields();

            foreach (FieldInfo objFieldInfo in arFields)
            {
                int iSize = Marshal.SizeOf(objFieldInfo.FieldType);

                if ((iPos + iSize) <= arBytes.Length)
                {
                    arB = null;

                    switch (objFieldInfo.FieldType.FullName)
                    {
                        case "System.Single":
                            
                            arB = BitConverter.GetBytes((Single) objFieldInfo.GetValue(objObject));

                            break;

                        case "System.Int32":

                            arB = BitConverter.GetBytes((Int32)objFieldInfo.GetValue(objObject));

                            break;

                        case "System.UInt32":

                            arB = BitConverter.GetBytes((UInt32)objFieldInfo.GetValue(objObject));

                            break;

                        default:

                            throw new Exception(
                                string.Format("Unable to handle object type ({0})",
                                objFieldInfo.FieldType.FullName));
                    }

                    if (arB != null) 
                    {
                        Array.Copy(arB, 0, arBytes, iStartIndex+iPos, arB.Length);
                    }

                    iPos += iSize;
                }
                else
                    throw new Exception("Attempting to copy array to object caused an overflow");
            }
            return iPos;
        }

        /// <summary>
        /// Reads each field from arBytes at iStartIndex plus the running offset and stores it with
        /// SetValue, returning the bytes consumed. For a boxed struct, SetValue changes the boxed
        /// copy held in objObject, so the caller unboxes objObject to see the results.
        /// </summary>
        public static int ToObject(
            Byte[] arBytes, 
            int iStartIndex, 
            ref Object objObject
        )
        {
            int iPos = 0;

            FieldInfo[] arFields = objObject.GetType().GetFields();

            int iObjSize = Marshal.SizeOf(objObject);

            foreach (FieldInfo objFieldInfo in arFields)
            {
                int iSize = Marshal.SizeOf(objFieldInfo.FieldType);

                if ((iPos + iSize) <= iObjSize)
                {
                    switch (objFieldInfo.FieldType.FullName)
                    {
                        case "System.Single":

                            objFieldInfo.SetValue(
                                objObject, 
                                BitConverter.ToSingle
                                    (arBytes, iStartIndex + iPos)
                                );

                            break;

                        case "System.Int32":

                            objFieldInfo.SetValue(
                                objObject,
                                BitConverter.ToInt32
                                    (arBytes, iStartIndex + iPos)
                                );

                            break;

                        case "System.UInt32":

                            objFieldInfo.SetValue(
                                objObject,
                                BitConverter.ToUInt32
                                    (arBytes, iStartIndex + iPos)
                                );

                            break;


                        default:

                            throw new Exception(
                                string.Format("Unable to handle object type ({0})",
                                objFieldInfo.FieldType.FullName));
                    }

                    iPos += iSize;
                }
                else
                    throw new Exception("Attempting to copy array to object caused an overflow");
            }

            return iPos;
        }

        #endregion

        #region Bit Field Methods

        // Note: We have three data sizes. Bytes, Words, and Double Words.
        // If we need more, then just modifty the enumeration

        #region Get Operations

        private static Int64 GetIntBitField(
            Byte[]   arBuffer, 
            int      iStartBit, 
            int      iBitCount, 
            bool     bSignedValue,
            int      iByteOffset,
            IntType  eIntType)
        {

            int   iComputationType = ((int)eIntType) * 8;
            Int64 iValue = 0;

            // In case the start bit lies beyond the integer type, calculate the new start bit within it.
            
            while (iStartBit >= iComputationType)
            {
                // Each pass moves one whole integer forward: a byte field with start bit 11 ends
                // with start bit 3 and one more byte of offset.
                iStartBit  -= iComputationType;
                iByteOffset += iComputationType/8;
            }

            // Size up array is it is too small.

            if (arBuffer.Length < 8 + iByteOffset)
            {
                // A short buffer is copied into a zero-padded array, so the caller's array is
                // untouched and bytes past its end read as zero.
                Byte[] arTemp = new Byte[8 + iByteOffset];

                Array.Copy(arBuffer, 0, arTemp, 0, arBuffer.Length);

                Array.Clear(arTemp, arBuffer.Length, arTemp.Length - arBuffer.Length);

                arBuffer = arTemp;
            }

            // BitConverter will always return 8 bytes of info.

            iValue = BitConverter.ToInt64(arBuffer, iByteOffset);

            // After this loop y holds iBitCount one bits and x holds only the field's top bit: for
            // 3 bits, y is 0b111 and x is 0b100.
            long x = 1;
            long y = 1;

            for (int k = 0; k < iBitCount - 1; k++)
            {
                y  <<= 1;
                y   |= 1;
                x  <<= 1;
            }

            // With start bit 2 the mask 0b111 becomes 0b11100, and the masked value is then
            // shifted back down to bit 0.
            for (int m = 0; m < iStartBit; m++)
            {
                y  <<= 1;
            }

            iValue = (iValue & y) >> iStartBit;

            // Test bit number 'iBitCount' and check if its a set for signed values. If so, then
            // we have a negative number. Noe this fact and sign extend it.

            if (bSignedValue && ((iValue & x) == x))
            {
                // y becomes the field's top bit plus every bit above it up to the type width. For
                // a 3-bit byte field, 4 grows to 12, 28, 60, 124 and 252 (0b11111100). ORed into
                // 0b101 this gives 253, and the SByte cast reads the low 8 bits as signed, giving
                // -3.
                y = x;

                for (int m = 0; m < (iComputationType - (iBitCount)); m++)
                {
                    y = (y << 1) + x;
                }

                switch (eIntType)
                {
                    case IntType.Byte:
                        iValue = (SByte) (iValue | y);
                        break;

                    case IntType.Word:
                        iValue = (Int16) (iValue | y);
                        break;

                    case IntType.DWord:
                        iValue = (Int32)(iValue | y);
                        break;
                    
                    default:
                        break;
                       
                }
            }
 
            return iValue;
        }
        
        /// <summary>
        /// Counts up to 8 use a byte, up to 16 a word and up to 32 a double word. That width sets
        /// the step for normalising the start bit and the sign-extension width, so a 12-bit signed
        /// field is extended as an Int16. Counts above 32 throw.
        /// </summary>
        public static int GetBitField(
            Byte[] arBuffer, 
            int    iStartBit, 
            int    iBitCount, 
            bool   bSignedValue,
            int    iByteOffset)
        {
           
            int iValue = 0;

            if (iBitCount <= 8)
            {
                iValue =(int)  GetIntBitField
                    (arBuffer, iStartBit, iBitCount, bSignedValue, iByteOffset, IntType.Byte);
            }
            else if (iBitCount <= 16)
            {
                iValue = (int)GetIntBitField
                    (arBuffer, iStartBit, iBitCount, bSignedValue, iByteOffset, IntType.Word);
            }
            else if (iBitCount <= 32)
            {
                iValue = (int)GetIntBitField
                    (arBuffer, iStartBit, iBitCount, bSignedValue, iByteOffset, IntType.DWord);
            }
            else
            { 
                throw new Exception("Bit fields greater than 32 bits not supported");
            }

            return iValue;
        }

        #endregion

        #region Set Operations

        /// <summary>
        /// Convert throws OverflowException if an argument is negative or the result no longer fits
        /// in 16 bits, and iValue is then left unchanged.
        /// </summary>
        public static void SetBitFlag(ref UInt16 iValue, int iStartBit, int iBitCount, int iBitFlagValue)
        {
            UInt32 iValue32 = Convert.ToUInt32(iValue);

            SetBitFlag(
                ref iValue32,
                Convert.ToUInt32(iStartBit),
                Convert.ToUInt32(iBitCount),
                Convert.ToUInt32(iBitFlagValue));

            iValue = Convert.ToUInt16(iValue32);
        }

        public static void SetBitFlag(ref Int32 iValue, int iStartBit, int iBitCount, int iBitFlagValue)
        {
            // The bits are taken as they are: a negative value or bit 31 is no overflow
            UInt32 iValue32 = unchecked((UInt32)iValue);

            // A negative start bit or bit count still throws OverflowException in
            // Convert.ToUInt32.
            SetBitFlag(
                ref iValue32,
                Convert.ToUInt32(iStartBit),
                Convert.ToUInt32(iBitCount),
                unchecked((UInt32)iBitFlagValue));

            iValue = unchecked((Int32)iValue32);
        }


        /// <summary>
        /// Builds a mask of iBitCount ones, shifts it and the new value up by iStartBit, clears the
        /// field and ORs in the value. For example, iValue 0xFF with start 4, count 2 and value 1
        /// gives mask 0x30, cleared 0xCF and result 0xDF. iBitFlagValue is shifted but not masked,
        /// so it must fit in iBitCount bits or its extra bits land above the field.
        /// </summary>
        public static void SetBitFlag(ref UInt32 iValue, UInt32 iStartBit, UInt32 iBitCount, UInt32 iBitFlagValue)
        {
            UInt32 iClearMask = 0;

            while (iBitCount-- > 0)
            {
                iClearMask = (iClearMask << 1) + 1;
            }

            // Shifting one bit per pass means a start bit of 32 or more empties both the mask and
            // the value, unlike a single << whose count wraps modulo 32.
            while (iStartBit-- > 0)
            {
                iClearMask  <<= 1;
                iBitFlagValue <<= 1;
            }

            iValue = iValue & (~iClearMask);
            iValue = iValue | (iBitFlagValue);
        }

        #endregion

        #endregion

    }
}
