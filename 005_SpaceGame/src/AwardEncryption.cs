using System;
using System.Collections.Generic;
using System.Text;
using torravan.Awards;

namespace SpaceGame
{
    /// <summary>
    /// The award code a player can report: why it was made, the gamertag and the bits of the achieved
    /// awards, with a checksum, scrambled with a key from the gamertag and written as hex digits.
    /// </summary>
    public class AwardEncryption
    {
        public enum ReportReason
        {
            InGame,
        }

        private string my_encoded_data;

        public AwardEncryption(byte reason, string gamertag, List<AwardManager.AwardData> achieved_awards)
        {
            // Each award sets bit BitIndex; a ulong shift uses only the low six bits of the count,
            // so BitIndex 64 would land on bit 0.
            ulong award_bits = 0;
            foreach (AwardManager.AwardData award in achieved_awards)
                award_bits |= 1UL << award.BitIndex;

            byte[] name = Encoding.UTF8.GetBytes(gamertag);
            // Layout: byte 0 reason, bytes 1-8 the award bits in machine byte order, then the
            // UTF-8 gamertag, last byte the checksum.
            byte[] data = new byte[name.Length + 10];
            data[0] = reason;
            BitConverter.GetBytes(award_bits).CopyTo(data, 1);
            name.CopyTo(data, 9);

            byte checksum = 0;
            for (int i = 0; i < data.Length - 1; i++)
                checksum = (byte)(checksum * 31 + data[i]);
            data[data.Length - 1] = checksum;

            // the key runs on from the gamertag, so the same awards give another code for another player
            byte key = 0x5a;
            foreach (byte b in name)
                key = (byte)(key * 17 + b);
            StringBuilder code = new StringBuilder();
            for (int i = 0; i < data.Length; i++)
            {
                code.Append((data[i] ^ key).ToString("X2"));
                // The key advances on the plain byte, so each hex pair depends on every byte
                // before it; a 3-byte gamertag gives 13 bytes, 26 hex digits.
                key = (byte)(key * 13 + data[i] + 7);
            }
            my_encoded_data = code.ToString();
        }

        public string EncodedData
        {
            get { return my_encoded_data; }
        }
    }
}
