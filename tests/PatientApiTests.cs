/*
 * Tests patient lookup, creation and update against the HIS web service through the
 * RegInfo_Hh_TorlaNo adapter. Person fills the adapter with a client, and Code calls GetPersonCode
 * with a cleared error string. Identity card numbers get a tick-count suffix, so each run starts
 * with a patient the HIS has not seen.
 */
using System;
using System.Configuration;
using CheckUpBE;
using Xunit;

namespace CheckUpInterFace.Tests
{
    public class PatientApiTests
    {
        static readonly string his = new Uri(ConfigurationManager.AppSettings["PlatformUrl"]).GetLeftPart(UriPartial.Authority) + "/his";

        static ICheckUp Person(string idCard, string passport, string ccode = null)
        {
            ICheckUp adapter = new InterFaceConfig().CheckUpConfig("RegInfo_Hh_TorlaNo");
            adapter.ServerPage = his;
            adapter.Kh_mobile = "13800000000";
            adapter.Kh_client = new Kh_clientBE { Name = "张三", Sex_id = 1, Birthday = new DateTime(1980, 5, 3), Ccode = ccode };
            adapter.Kh_client_info = new Kh_client_infoBE { Identity_card = idCard, Passport = passport, Address = "北京" };
            return adapter;
        }

        static string Code(ICheckUp adapter, out string err)
        {
            // Cleared first, so a non-empty err after the call can only come from this call.
            err = "";
            return adapter.GetPersonCode(ref err);
        }

        [Fact]
        public void GetPersonCodeCreatesAPatientOnceAndFindsHimAgain()
        {
            string idCard = "1101" + DateTime.Now.Ticks;
            string err;
            string id = Code(Person(idCard, ""), out err);
            Assert.StartsWith("P", id);
            Assert.Equal(id, Code(Person(idCard, ""), out err));

            // Adding a passport gives a different patient code, and that code is found again by
            // the passport alone.
            string byPassport = Code(Person(idCard, "E" + idCard), out err);
            Assert.NotEqual(id, byPassport);
            Assert.Equal(byPassport, Code(Person("", "E" + idCard), out err));
        }

        [Fact]
        public void UpdatePersonInfoKeepsTheChangeOfAKnownPatient()
        {
            string err;
            string id = Code(Person("1102" + DateTime.Now.Ticks, ""), out err);
            string newCard = "1103" + DateTime.Now.Ticks;
            err = "";
            // An update given a known code returns "1", and the patient is then found under the
            // new card number.
            Assert.Equal("1", Person(newCard, "", id).UpdatePersonInfo(ref err));
            Assert.Equal(id, Code(Person(newCard, ""), out err));
        }

        [Fact]
        public void UpdatePersonInfoGivesTheReasonForAnUnknownPatient()
        {
            string err = "";
            Assert.Equal("", Person("1104" + DateTime.Now.Ticks, "", "P999999").UpdatePersonInfo(ref err));
            Assert.Contains("P999999不存在", err);
        }

        [Fact]
        public void GetPersonCodeReportsAServerThatCannotBeReached()
        {
            ICheckUp adapter = Person("1105" + DateTime.Now.Ticks, "");
            // Nothing listens on port 1, so the call returns an empty code and fills err.
            adapter.ServerPage = "http://127.0.0.1:1";
            string err;
            Assert.Equal("", Code(adapter, out err));
            Assert.NotEqual("", err);
        }
    }
}
