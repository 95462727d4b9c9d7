using System;
using System.Diagnostics;
using System.Text.RegularExpressions;

namespace RTTTLConverter
{
    class RTTTL
    {
        [STAThread]
        static void Main(string[] args)
        {
            if (args.Length != 1)
                Console.WriteLine("RTTTLConverter \"<rtttl tone>\"");
            else
                new RTTTL().ParseRtttl(args[0]);


        }

        private void GetDefaults(string s) {
            foreach (string f in s.Split(new char[] { ',' })) {
                string entry = f.Trim();
                if (entry.Length >= 3) {
                    Debug.Assert(entry[1] == '=');
                    // A value that isn't a number makes int.Parse throw, and keys other than d, o
                    // and b are ignored.
                    int num = int.Parse(
                        entry.Substring(2, entry.Length - 2));
                    switch (entry[0]) {
                        case 'd':
                            m_duration = num;
                            break;
                        case 'o':
                            m_scale = num;
                            break;
                        case 'b':
                            m_bpm = num;
                            break;
                    }
                }
            }
        }

        private int GetFrequency(int note, int scale) {
            // A pause is sent as frequency 0 and skips the scale check.
            if (note < 0)
                return 0;

            if (scale < 5 || scale > 8)
                throw new ApplicationException("Bad scale value");

            switch (scale) {
                case 5:
                case 6:
                    break;
                default:
                    Console.WriteLine("//Warning:  We may not support scales other than 5 or 6");
                    break;
            }

            // Note numbers count semitones up from A 440 Hz in scale 5, with each step a factor of
            // the twelfth root of two. Example: C (3) gives about 523 Hz.
            double freq = 440.0 * Math.Pow(1.0594630943590, note);

            // Each scale above 5 doubles the frequency, so A in scale 6 is 880 Hz.
            for (int x = 5; x < scale; x++)
                freq *= 2;

            return (int)Math.Round(freq);
        }

        /// <summary>
        /// Parse one note of an RTTTL tone and write it to the console in our format
        /// </summary>
        /// <param name="s"></param>
        private void ParseRtttlNote(string s) {
            int duration = m_duration;
            int scale = m_scale;
            int note = 0;
            int x = 0;

            s = s.ToUpper().Trim();

            //determine the end of the note duration

            for (x = 0; x < s.Length; x++)
            {
                if (!Char.IsDigit(s[x])) {
                    break;
                }
            }

            // A piece of only digits, or an empty one, such as a trailing comma, writes nothing.
            if (x == s.Length) //empty notes
                return;

            //parse that value if it exists
            if (x > 0)
                duration = Int32.Parse(s.Substring(0, x));

            //determine the note and go one char after it

            switch (s[x++]) {
                case 'A':
                    note = 0;
                    break;
                // H takes the place of B here, two semitones above A.
                case 'H':
                    note = 2;
                    break;
                case 'C':
                    note = 3;
                    break;
                case 'D':
                    note = 5;
                    break;
                case 'E':
                    note = 7;
                    break;
                case 'F':
                    note = 8;
                    break;
                case 'G':
                    note = 10;
                    break;
                case 'P':
                    note = -1; //a pause
                    break;
                default:
                    Debug.Assert(false);
                    return;
            }
            //parse sharps
            if (x < s.Length && s[x] == '#') {
                note++;
                x++;
            }
            //parse scale
            if (x < s.Length && Char.IsDigit(s[x])) {
                // Only one digit is read, so a scale from 5 to 8 fits, and any other digit throws
                // in GetFrequency.
                scale = s[x] - '0';
                x++;
            }

            //convert duration from a dividend into a quantity

            if (duration == 0)
                return;

            // Integer division: 32 turns "4" into 8 and "16" into 2, but a duration above 32 gives
            // 0 and the note is written with zero length.
            duration = 32 / duration;

            //parse 'dot'
            if (x < s.Length && s[x] == '.')
                duration += duration / 2;

            // Duration is in thirty-seconds of a whole note, and a whole note at m_bpm lasts four
            // beats, so one unit is 60000/(8*m_bpm) ms. Example: "4" at 63 bpm gives 8 units,
            // 60*8*1000/504 = 952 ms.
            duration = 60 * duration * 1000 / (8 * m_bpm);

            int freq = GetFrequency(note, scale);
            WriteNote(freq, duration);

        }

        public void ParseRtttl(string s) {
            //parse the three sections
            //<name> : <defaults> : <rtttl code>

            string[] sections = s.Split(new char[] { ':' });

            // Input that doesn't have exactly two colons prints nothing at all.
            if (sections.Length != 3)
                return;

            //parse the middle definitions

            GetDefaults(sections[1]);

            string[] items = sections[2].Split(new char[] { ',' });

            // Characters that can't stand in a method name, such as spaces, are dropped from the name.
            WriteStart(sections[0]);

            foreach (string f in items)
                ParseRtttlNote(f);

            WriteEnd();
        }

        private void WriteStart(string tune)
        {
            Console.WriteLine("public void Play" + Regex.Replace(tune, @"\W", "") + "()");
            Console.WriteLine("{");
        }

        private void WriteEnd()
        {
            Console.WriteLine("}");
        }

        private void WriteNote(int freq, int duration)
        {
            Console.WriteLine("\tSounds.Tone(" +
                "false, " + freq.ToString() + ", " + duration.ToString() + ");");
        }

        //member data
        int m_bpm = 63;// to calculate the lenght of “full note” - a signed
        //  integer value in the range of 25 to 900 with
        //  the default of 63
        int m_scale = 6;    //  the default scale (octave)
        int m_duration = 4; //  the default note duration

    }
}
