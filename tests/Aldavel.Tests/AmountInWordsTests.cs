using CommonLib;
using Xunit;

namespace Aldavel.Tests
{
    /// <summary>The amount in words printed on invoices (Indian grouping).</summary>
    public class AmountInWordsTests
    {
        [Fact]
        public void Writes_rupees_and_paise_in_words()
        {
            // The two spaces after each group word belong to the expected text, so trimming them
            // in ConvertAmount fails these tests.
            Assert.Equal("One Thousand  Two Hundred And Thirty Four Point Fifty Six Only.", NumberToWords.ConvertAmount(1234.56));
        }

        [Fact]
        public void Groups_lakhs_and_crores()
        {
            Assert.Equal("One Crore  Twenty Five Lakh  Only.", NumberToWords.ConvertAmount(12500000));
        }

        [Fact]
        public void Negative_amount_gives_empty_text()
        {
            Assert.Equal("", NumberToWords.ConvertAmount(-5));
        }
    }
}
