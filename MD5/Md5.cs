namespace MD5
{
    public class Md5 {
        public static string HashString(string Value)    {
            System.Security.Cryptography.MD5CryptoServiceProvider md5  = new System.Security.Cryptography.MD5CryptoServiceProvider();
            // UTF-8 keeps every character, and gives an ASCII text the same bytes as ASCII does.
            byte[] _byte = System.Text.Encoding.UTF8.GetBytes(Value);
            _byte = md5.ComputeHash(_byte);
            string sOut = "";
            for (int i = 0; i < _byte.Length; i++)
            {
                // Each byte gives two hex digits, so the result is always 32 characters.
                sOut += _byte[i].ToString("x2").ToLower();
            }

            return sOut;
        }
    }
}
