// Stand-in for the URF-R300 card reader's SDK. A device can't be had here, so the one card on
// the reader lives in the file that the host's setting "CardFile" names: no file, no card; an
// empty file, a blank card; else the card number on the first line and the balance in cents on
// the second.
using System;
using System.Configuration;
using System.IO;

namespace URF_R300
{
    public class URFException : Exception
    {
        public int ErrorCode { get; private set; }

        public URFException(int errorCode) : base(ErrorManager.CheckError(errorCode))
        {
            ErrorCode = errorCode;
        }
    }

    public static class ErrorManager
    {
        public const int NoCard = 1;
        public const int Unreadable = 2;

        public static string CheckError(int errorCode)
        {
            switch (errorCode)
            {
                case NoCard: return "读卡器上没有卡片";
                case Unreadable: return "卡片无法读取";
                default: return "未知错误" + errorCode;
            }
        }
    }

    public class UrfOperation
    {
        private readonly string cardFile = ConfigurationManager.AppSettings["CardFile"];
        private string cardNo;
        private long balance;

        private void Load()
        {
            if (!File.Exists(cardFile))
                throw new URFException(ErrorManager.NoCard);
            string[] lines = File.ReadAllLines(cardFile);
            cardNo = lines.Length > 0 ? lines[0].Trim() : "";
            balance = 0;
            if (lines.Length > 1 && !long.TryParse(lines[1].Trim(), out balance))
                throw new URFException(ErrorManager.Unreadable);
        }

        private void Save()
        {
            File.WriteAllLines(cardFile, new[] { cardNo, balance.ToString() });
        }

        /// <summary>"" when the card on the reader was made ready for issuing, else the reason.</summary>
        public string INIT_CARD_PASS()
        {
            Load();
            return cardNo == "" ? "" : "卡片已有卡号" + cardNo;
        }

        public void Write(string number)
        {
            Load();
            cardNo = number;
            Save();
        }

        public string Read()
        {
            Load();
            return cardNo;
        }

        public long ReadValue()
        {
            Load();
            return balance;
        }

        public long AddValue(long cents)
        {
            Load();
            balance += cents;
            Save();
            return balance;
        }

        /// <summary>The new balance, or -1 when the deduction is past the balance.</summary>
        public long DecValue(long cents)
        {
            Load();
            if (cents > balance)
                return -1;
            balance -= cents;
            Save();
            return balance;
        }

        public void Exit()
        {
        }
    }
}
