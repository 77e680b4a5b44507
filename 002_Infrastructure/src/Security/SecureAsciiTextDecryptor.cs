/*
 * Turns a printable-ASCII string back into text in three steps. It keeps every other character,
 * rotates each kept character back by five within the 95 printable codes, and then undoes a fixed
 * pairwise reordering. All state is local to each call, and invalid input is rejected before any
 * step runs.
 */
using System.Text;

namespace Infrastructure.Security;

public class SecureAsciiTextDecryptor
{
    private const int FirstShiftOffset = 5;

    public static string Decrypt(string encryptedText)
    {
        Validate(encryptedText);

        return UnShuffle(UnShift(ExtractShuffled(encryptedText),
            FirstShiftOffset));
    }

    private static void Validate(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            throw new ArgumentException("Input text cannot be null or empty.");
        }
        
        if (ContainsSpecialChars(text))
        {
            throw new InvalidOperationException("Encrypted text contains invalid characters.");
        }
    }
    
    private static bool ContainsSpecialChars(string encryptedText)
    {
        foreach (char c in encryptedText)
        {
            // The allowed range is space (32) to tilde (126); a tab or any non-ASCII character
            // makes Validate throw.
            if (c < ' ' || c > '~')
            {
                return true; 
            }
        }
        
        return false; 
    }

    private static string ExtractShuffled(string encryptedText)
    {
        var builder = new StringBuilder();

        // Keeps indices 0, 2, 4 and so on; for example, "aXbYc" yields "abc".
        for (int i = 0; i < encryptedText.Length; i += 2)
        {
            builder.Append(encryptedText[i]);
        }

        return builder.ToString();
    }

    private static string UnShift(string text, int shiftOffset)
    {
        return Shift(text, -shiftOffset);
    }

    private static string Shift(string text, int shift)
    {
        char[] result = new char[text.Length];

        for (int i = 0; i < text.Length; i++)
        {
            // Maps the character into 0..94, adds the shift and wraps; the second +95 corrects
            // C#'s negative remainder. With shift -5, 'f' (102) gives 97, 'a', and '!' (33) gives
            // -4, then 91, so '{' (123).
            int shiftedValue = ((text[i] - 32 + shift) % 95 + 95) % 95 + 32;
            result[i] = (char)shiftedValue;
        }

        return new string(result);
    }

    private static string UnShuffle(string shuffledText)
    {
        char[] text = shuffledText.ToCharArray();
        int[] originalIndices = new int[text.Length];

        for (int i = 0; i < originalIndices.Length; i++)
        {
            originalIndices[i] = i;
        }

        void Swap(int index1, int index2)
        {
            (originalIndices[index1], originalIndices[index2]) = (originalIndices[index2], originalIndices[index1]);
        }

        // Builds the permutation: adjacent pairs swap, and an odd length of 3 or more also swaps
        // the last two slots. For length 5 this gives [1,0,3,4,2], so "ABCDE" becomes "BAECD"; a
        // single character is returned unchanged.
        for (int i = 0; i < text.Length - 1; i += 2)
        {
            Swap(i, i + 1);
        }

        if (text.Length % 2 == 1 && text.Length >= 3)
        {
            var lastIndex = text.Length - 1;
            var thirdLastIndex = text.Length - 2;
            Swap(thirdLastIndex, lastIndex);
        }

        int[] inverseIndices = new int[text.Length];

        // Inverts the permutation so each output slot knows which input index to read.
        for (int i = 0; i < originalIndices.Length; i++)
        {
            inverseIndices[originalIndices[i]] = i;
        }

        char[] unshuffledText = new char[text.Length];

        for (int i = 0; i < text.Length; i++)
        {
            unshuffledText[i] = text[inverseIndices[i]];
        }

        return new string(unshuffledText);
    }
}
