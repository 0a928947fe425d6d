/*
 * Tests CardInfo against the card reader, which here keeps its one card in the file that the
 * CardFile setting names. The first line is the card number and the second the balance in cents,
 * and no file means no card. PutCard sets the card before each step and Card reads the file back,
 * so each assertion checks what CardInfo wrote through the reader. Amounts go in as yuan and are
 * kept as cents, so 100.25 becomes 10025. Calls that may show a message box run inside
 * MessageBoxes.Close, which also gives out the count checked as shown.
 */
using System.Configuration;
using System.IO;
using Xunit;

namespace CheckUpInterFace.Tests
{
    public class CardInfoTests
    {
        static readonly string cardFile = ConfigurationManager.AppSettings["CardFile"];

        static void PutCard(string content)
        {
            File.WriteAllText(cardFile, content);
        }

        static string[] Card()
        {
            return File.ReadAllLines(cardFile);
        }

        [Fact]
        public void CreateCardWritesTheNumberAndOpeningBalanceOnABlankCard()
        {
            // An empty file reads as a card without a number, which the reader accepts for
            // issuing; an empty amount opens the card at 0.
            PutCard("");
            Assert.True(new CardInfo().CreateCard("8800001", "100.25"));
            Assert.Equal(new[] { "8800001", "10025" }, Card());

            PutCard("");
            Assert.True(new CardInfo().CreateCard("8800002", ""));
            Assert.Equal(new[] { "8800002", "0" }, Card());
        }

        [Fact]
        public void CreateCardRefusesACardThatHoldsANumber()
        {
            // A card that already holds a number is refused: CreateCard returns false after one
            // message, and the file keeps its number and balance.
            PutCard("8800001\n500");
            int shown;
            Assert.False(MessageBoxes.Close(() => new CardInfo().CreateCard("8800009", "10"), out shown));
            Assert.Equal(1, shown);
            Assert.Equal(new[] { "8800001", "500" }, Card());
        }

        [Fact]
        public void WriteCardChargesForPayTypesOneAndThreeAndRefundsForOthers()
        {
            PutCard("8800001\n10000");
            string err = "";
            // From 10000 cents, pay type 1 charges 35.5 down to 6450 and type 3 charges 4.5 down
            // to 6000; type 2 adds 10 back, to 7000.
            Assert.True(new CardInfo().WriteCard(1, 35.5m, ref err));
            Assert.Equal("6450", Card()[1]);
            Assert.True(new CardInfo().WriteCard(3, 4.5m, ref err));
            Assert.Equal("6000", Card()[1]);
            Assert.True(new CardInfo().WriteCard(2, 10m, ref err));
            Assert.Equal("7000", Card()[1]);
            Assert.Equal("", err);
        }

        [Fact]
        public void WriteCardChargesUpToTheBalanceWithItsCentsAndLeavesItPastThat()
        {
            PutCard("8800001\n1999");
            string err = "";
            // From 1999 cents, 19.5 leaves 49, and 0.49 takes exactly the rest to 0, so a charge
            // equal to the balance passes. 50.01 on 5000 is 5001 cents, past the balance, so
            // WriteCard fails with the message in err and the reader's DecValue writes nothing.
            Assert.True(new CardInfo().WriteCard(1, 19.5m, ref err));
            Assert.Equal("49", Card()[1]);
            Assert.True(new CardInfo().WriteCard(1, 0.49m, ref err));
            Assert.Equal("0", Card()[1]);
            Assert.Equal("", err);
            PutCard("8800001\n5000");
            Assert.False(new CardInfo().WriteCard(1, 50.01m, ref err));
            Assert.Equal("此卡余额不足，请检查卡片！", err);
            Assert.Equal("5000", Card()[1]);
        }

        [Fact]
        public void ReadCardGivesTheNumberAndTheBalanceInYuan()
        {
            PutCard("8800001\n7475");
            long money = 0;
            int shown;
            // 7475 cents reads back as 74 whole yuan, with two messages shown.
            Assert.Equal("8800001", MessageBoxes.Close(() => new CardInfo().ReadCard(ref money), out shown));
            Assert.Equal(74, money);
            Assert.Equal(2, shown);
        }

        [Fact]
        public void ReadCardGivesNothingWithNoCardOnTheReader()
        {
            // With no file the reader throws its no-card error; ReadCard gives "" and leaves money
            // at its earlier 7.
            File.Delete(cardFile);
            long money = 7;
            int shown;
            Assert.Equal("", MessageBoxes.Close(() => new CardInfo().ReadCard(ref money), out shown));
            Assert.Equal(7, money);
        }

        [Fact]
        public void AddValueCardTopsUpAndDeductsWithinTheBalanceGiven()
        {
            PutCard("8800001\n7475");
            int shown;
            // 20.5 tops 7475 up to 9525 and -15.25 deducts down to 8000. -80.01 is 8001 cents,
            // past both the 80 passed in and the 8000 on the card, so nothing is written.
            Assert.True(MessageBoxes.Close(() => new CardInfo().AddValueCard("20.5", 74), out shown));
            Assert.Equal("9525", Card()[1]);
            Assert.True(MessageBoxes.Close(() => new CardInfo().AddValueCard("-15.25", 95), out shown));
            Assert.Equal("8000", Card()[1]);
            Assert.False(MessageBoxes.Close(() => new CardInfo().AddValueCard("-80.01", 80), out shown));
            Assert.Equal("8000", Card()[1]);
        }
    }
}
