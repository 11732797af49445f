/*
 * Holds a key as four comma-separated hex strings, which are checked on construction and joined
 * back together by ToString.
 */
using System;
using System.Linq;

namespace rage.Types
{
    public class EncryptionKey
    {
        public string part0 {get; private set;}
        public string part1 {get; private set;}
        public string part2 {get; private set;}
        public string part3 {get; private set;}

        public EncryptionKey(String key)
        {
            String[] keyParts = key.Split(',');

            // Exactly four parts are required, so an extra value or a trailing comma fails here.
            if (keyParts.Count() != 4)
                throw new Exception("Key needs to be specified in four comma separated hex values");

            foreach(String part in keyParts)
            {
                try
                {
                    // Each part is parsed only to check that it fits a 32-bit unsigned hex value;
                    // the parsed number is discarded and the original text is kept.
                    Convert.ToUInt32(part, 16);
                }
                catch(Exception)
                {
                    throw new Exception("Part " + part + " of key is not a valid hex value");
                }
            }

            part0 = keyParts[0];
            part1 = keyParts[1];
            part2 = keyParts[2];
            part3 = keyParts[3];
        }

        override public string ToString()
        {
            return part0 + "," + part1 + "," + part2 + "," + part3;
        }
    }
}
