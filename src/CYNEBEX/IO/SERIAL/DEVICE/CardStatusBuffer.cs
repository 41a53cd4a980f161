/*
 * Holds one card-read result in reusable fixed-size buffers. The constructor allocates the uid and
 * tenkey arrays once, and Clear zeroes them in place and resets the other fields, so callers can
 * refill the same instance.
 */
using CYNEBEX.IO.SERIAL;
using System;
using UnityEngine;

namespace CYNEBEX.IO.SERIAL.DEVICE
{
    public class CardStatusBuffer
    {
        public int readCount;
        public IcccStatus status;
        public IcccCardType cardType;
        public byte[] uid;
        public byte uidLen;
        public byte error;
        public byte[] tenkey;

        public CardStatusBuffer()
        {
            uid = new byte[10];
            tenkey = new byte[4];
        }

        public void Clear()
        {
            readCount = 0;
            status = IcccStatus.Dni;
            cardType = IcccCardType.Invalid
                ;
            Array.Clear(uid, 0, uid.Length);
            uidLen = 0;
            error = 0;
            Array.Clear(tenkey, 0, tenkey.Length);
        }
    }
}
