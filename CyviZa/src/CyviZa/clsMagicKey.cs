/*
 * Scrambles a token using digit sums taken from a date and a time. created splits the token after
 * its first 16 characters and swaps characters in each part at positions derived from the day,
 * month, year, hour and minute sums. It then joins the two parts. Any malformed input makes it
 * return null.
 */
using System;
using System.Linq;

namespace CyviZa
{
    public class clsMagicKey
    {
        string parte1;
        string parte2;
        string unido1;
        string unido2;
        string unido3 = "";
        string unido4;
        string unido5 = "";
        string aux1;
        string aux2;
        string aux3;

        string MagicToken = "";       

        public clsMagicKey()
        {

        }

        /// <summary>
        /// Adds the digits of s, e.g. "25" gives 7; an empty string gives 0, and a non-digit
        /// character throws FormatException.
        /// </summary>
        public int getSumaNum(string s)
        {
            int num =0;
            string[] array = new string[s.Length];

            for (int k = 0; k < s.Length; k++)
            {
                array[k] = s[k].ToString();
                num = num + Convert.ToInt32(array[k]);
            }
            return num;
        }

        public string[] getArrayToken (string s)
        {
            string[] array = new string[s.Length];
            for (int k = 0; k < array.Length; k++)
            {
                array[k] = s[k].ToString();
            }
            return array;
        }

        public string created(string Token,string Fecha, string Hora)
        {
            try
            {
                int n1 = Token.Length;
                // Throws for tokens shorter than 16 characters; parte2 is everything after them
                // and may be empty.
                parte1 = Token.Substring(0, 16);
                parte2 = Token.Substring(16);            

                // Fecha needs three '-'-separated parts (day, month, year) and Hora two
                // ':'-separated parts, or indexing throws.
                string[] Fecha_Array = Fecha.Split('-');
                string Day = Fecha_Array[0];
                string Month = Fecha_Array[1];
                string Year = Fecha_Array[2];


                string[] Time_Array = Hora.Split(':');
                string Hour = Time_Array[0];
                string Minute = Time_Array[1];

                int nDay = getSumaNum(Day);
                int nMonth = getSumaNum(Month);
                int nYear = getSumaNum(Year);
                int nHour = getSumaNum(Hour);
                int nMinute = getSumaNum(Minute);

                int size1 = parte1.Length;

                string[] array1 = getArrayToken(parte1);

                int size2 = parte2.Length;

                string[] array2 = getArrayToken(parte2);

                for (int i = 0; i < size1; i++)
                {
                    if (i == 0)
                    {
                        aux1 = array1[i];
                        // With Day "25", nDay is 7, so positions 0 and 6 swap; a day sum of 0 or
                        // above 16 indexes outside the array and ends in null.
                        array1[i] = array1[nDay-1];
                        array1[nDay - 1] = aux1;
                        unido1 = String.Concat(array1);
                    }

                    if (i == 2)
                    {
                        aux2 = array1[i];
                        // Month "12" sums to 3, swapping positions 2 and 4; a sum of 0 swaps with
                        // position 1.
                        array1[i] = array1[nMonth + i-1];
                        array1[nMonth + i-1] = aux2;
                        unido2 = String.Concat(array1);
                    }

                    if (i == 4)
                    {
                        aux3 = array1[i];
                        // Year sums above 12 would point past the 16 characters, so the swap
                        // partner is clamped to the last position; a sum of exactly 12 also lands
                        // there.
                        if (nYear + i-1 > size1-1)
                        {
                            array1[i] = array1[size1-1];
                            array1[size1-1] = aux3;
                        }                            
                        else
                        {
                            array1[i] = array1[nYear + i-1];
                            array1[nYear + i-1] = aux3;
                        }
                        unido3 = String.Concat(array1);
                    }
                }

                for(int i = size2-1; i>0;i--)
                {
                    if(i == size2-1)
                    {
                        if(nHour != 0)
                        {
                            aux1 = array2[i];
                            // For a 16-character second part, Hour "14" sums to 5 and swaps
                            // positions 15 and 11; an hour sum of 0 skips the swap, and a sum
                            // larger than the part's length throws.
                            array2[i] = array2[size2 - nHour];
                            array2[size2 - nHour] = aux1;                            
                        }
                        unido4 = String.Concat(array2);
                    }

                    if(i == size2-3)
                    {
                        if(nMinute != 0)
                        {
                            aux2 = array2[i];
                            // The partner index is size2-2-nMinute, so with 16 characters Minute
                            // "30" swaps positions 13 and 11. This step only runs when parte2 has
                            // more than three characters, because the loop stops before index 0.
                            array2[i] = array2[i + 1 - nMinute];
                            array2[i + 1 - nMinute] = aux2;
                            
                        }
                        unido5 = String.Concat(array2);
                    }
                }

                MagicToken = unido3 + unido5;

                return MagicToken;

            }
            catch
            {
                return null;
            }
        }
    }
}
