/*
 * Sends formatted and raw native commands to the instrument over a handle the caller has already
 * opened, and turns the replies into results. Status queries become booleans, nonzero error codes
 * become exceptions, and raw 8-bit camera data becomes a bitmap. None of the methods keep state.
 * The measurement commands call them in a fixed order: start, check the error code, poll for data,
 * then check the error code again.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using AN.Drivers.LORVENEX.Commands.Base;
using AN.Drivers.LORVENEX.Drivers;
using AN.Drivers.LORVENEX.Exceptions;

namespace AN.Drivers.LORVENEX.Commands.BYKmac
{
    public static class CommandHelper
    {
        /// <summary>
        /// Writes each grey byte to the blue, green and red channels, so every pixel is neutral
        /// grey. A 640-pixel row is 1920 bytes, a multiple of 4, so rows carry no padding and input
        /// byte n lands at pixel (n % 640, n / 640).
        /// </summary>
        public static Bitmap MakeImage(byte[] byteArray)
        {
            var bitmap = new Bitmap(640, 480, PixelFormat.Format24bppRgb);
            bitmap.SetResolution(650.24f, 677.3333f);
            BitmapData bmpData = bitmap.LockBits(
                 new Rectangle(0, 0, bitmap.Width, bitmap.Height),
                 ImageLockMode.WriteOnly, bitmap.PixelFormat);
            unsafe {
                var ptrFirstPixel = (byte*)(void*)bmpData.Scan0;

                // Three writes move the pointer one whole pixel. Input shorter than 640*480 leaves
                // the later pixels unwritten.
                for (var i = 0; i < byteArray.Length; i++) {
                    *ptrFirstPixel++ = byteArray[i]; ;
                    *ptrFirstPixel++ = byteArray[i]; ;
                    *ptrFirstPixel++ = byteArray[i]; ;
                }
            }

            // Unlock the pixels
            bitmap.UnlockBits(bmpData);
            return bitmap;
        }

        /// <summary>
        /// Reads the 8-bit image data of the last photo (or, with GET_DARK_IMAGE, the dark photo)
        /// as raw bytes and turns them into a 640x480 grey bitmap.
        /// </summary>
        public static unsafe Bitmap GetLastCameraImage(int instrumentHandle, InstrumentCommands command = InstrumentCommands.GET_IMAGE_8BIT)
        {
            // The command goes out as the two bytes of its ushort value in machine byte order; on
            // a little-endian host 0x0102 is sent as 02 01.
            var cmd = BitConverter.GetBytes((ushort)command);
            // Room for one full frame at one byte per pixel, 307200 bytes.
            var image = new byte[640 * 480];
            var written = 0;
            uint result;
            fixed (byte* pCmd = cmd)
            fixed (byte* pRes = image)
                result = NativeMethods.sicUSBRawCommand(instrumentHandle, pCmd, cmd.Length, pRes, image.Length, ref written);
            // A bad status or byte count raises an instrument exception carrying the library's
            // error text.
            if (!NativeWrapper.ValidateCmdOutput(result, written))
                throw new BYKmacInstrumentException("Error while reading the camera image: " + NativeWrapper.GetDllErrorDescription(result, written));
            // Only the bytes actually written become pixels.
            return MakeImage(image.Take(written).ToArray());
        }

        public static bool CameraMeasurementAvailable(int instrumentHandle)
        {
            // The reply is parsed as a byte; 0 means false and any other value means true. A reply
            // that is not a number from 0 to 255 throws.
            var cmd = new byte[] { 0x7b, 0x00 };
            return Convert.ToBoolean(Convert.ToByte(NativeWrapper.ExecuteFmtCommand(instrumentHandle, cmd)));
        }

        /// <summary>
        /// Queries up to 50 times back to back, with no wait in between. It returns true on the
        /// first nonzero reply and false after 50 zero replies.
        /// </summary>
        public static bool SpectroMeasurementAvailable(int instrumentHandle)
        {
            var cmd = new byte[] { 0xFE, 0x00 };

            int cnt = 0;             // to avoid any infinite loops
            while (true)
            {
                cnt++;
                var result = Convert.ToBoolean(Convert.ToByte(NativeWrapper.ExecuteFmtCommand(instrumentHandle, cmd)));
                if (result)
                    return true;

                if (cnt >= 50)
                    break;
            }

            return false;

        }

        /// <summary>
        /// Parses the reply itself. A code of 0 returns, and non-numeric text raises an IOException
        /// that carries the raw reply.
        /// </summary>
        public static void CheckLastSpectroMeasurementErrorCyan(int instrumentHandle)
        {
            var cmd = new byte[] { 0xe1, 0x00 };
            // cyan behaves different, we don't return ERROR_
            var error = NativeWrapper.ExecuteFmtCommand(instrumentHandle, cmd);
            uint result;
            if (uint.TryParse(error, out result))
            {
                if (result == 0)
                    return;
                // The mask clears only bit 16, so this branch catches just 0x10000; 0x10001 leaves
                // 1 and falls through to the IOException.
                if ((result & 0xfffeffff) == 0)
                    throw new BYKmacCyanSpectroErrorException(NativeWrapper.GetReadingErrorDescription(result));
                 throw new IOException(NativeWrapper.GetReadingErrorDescription(result));
            }

            throw new IOException("Unknown errorcode: " + error);
        }


        /// <summary>
        /// A nonzero code throws an IOException with its description; a reply that is not a uint
        /// throws from Convert instead.
        /// </summary>
        public static void CheckLastSpectroMeasurementError(int instrumentHandle)
        {
            var cmd = new byte[] { 0xe1, 0x00 };
            string result = NativeWrapper.ExecuteFmtCommand(instrumentHandle, cmd);
            if (Convert.ToUInt32(result) > 0)
            {
                throw new IOException(NativeWrapper.GetReadingErrorDescription(Convert.ToUInt32(result)));
            }
        }

        public static void CheckLastCameraMeasurementError(int instrumentHandle)
        {
            var cmd = new byte[] { 0x7c, 0x00 };
            var error = NativeWrapper.ExecuteFmtCommand(instrumentHandle, cmd);
            if (Convert.ToUInt32(error) > 0)
            {
                throw new IOException(NativeWrapper.GetReadingErrorDescription(Convert.ToUInt32(error)));
            }
        }

        /// <summary>
        /// Checks to see if the manual activity is in progress on the BYKmac.
        /// </summary>
        /// <param name="instrumentHandle"></param>
        /// <returns>true if in progress, false otherwise</returns>
        public static bool ManualActivityInProgress(int instrumentHandle)
        {
            try
            {
                var cmd = new byte[] { 0x00, 0x10 };
                // Any exception from this command, whatever its cause, makes the method report
                // activity in progress. Only a clean run returns false.
                NativeWrapper.ExecuteSimpleFmtCommand(instrumentHandle, cmd, 2);
                return false;
            }
            catch (Exception)
            {
            }

            return true;
        }

        /// <summary>
        /// Tens go in the high nibble: 47 gives (4 &lt;&lt; 4) + 7 = 0x47. Values outside 0–99
        /// return 0.
        /// </summary>
        public static byte convertToBCD(int bCode) // enter 0-99
        {
            if (bCode > 99 || bCode < 0)
            {
                return 0;
            }
            int tens = bCode / 10;
            byte ones = Convert.ToByte(bCode - (10 * tens));
            return (byte)((Convert.ToByte(tens) << 4) + ones);
        }
        
    }
}
