/*
 * Exercises the company singleton with its users and contracts, the master voucher list, jobs and
 * the profile folder, on top of the ProfileTest base and the TestSupport helpers. The persistence
 * facts save, clear the singletons and load again, so an asserted value must come back from the
 * saved profile. Other facts check validation messages, warning-level refusals, what a
 * BinaryFormatter round trip keeps, and that changing Config.Default.ProfilePath moves where
 * repositories read and write.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using Mivetia.EasyScan;
using Mivetia.EasyScan.Data;
using Mivetia.EasyScan.Data.Repository;
using Mivetia.EasyScan.Exceptions;
using Mivetia.EasyScan.Resources;
using Xunit;
using static EasyScan.Tests.TestSupport;

namespace EasyScan.Tests
{
    /// <summary>
    /// Company profile, users, master vouchers and the profile folder.
    /// </summary>
    public class CompanyDomainTests : ProfileTest
    {
        /// <summary>
        /// Six months from today, used as the expiry of every voucher code built here, so the codes
        /// carry a future date whenever the suite runs.
        /// </summary>
        private static readonly DateTime Expiry = DateTime.Today.AddMonths(6);

        [Fact]
        public void TheCompanyIsSavedAndLoadedWithItsContracts()
        {
            AddContract("1001", "01");
            AddContract("1002", "08");
            Company.Instance.Name = "Corner Bakery";
            Company.Instance.City = "Lyon";
            Company.Instance.Save();

            // Without this reset, Load could pass on the values still held by the same instance
            // instead of the ones read back.
            ResetSingletons();
            Company.Instance.Load();

            Assert.Equal(new[] { "Corner Bakery", "Lyon" }, new[] { Company.Instance.Name, Company.Instance.City });
            Assert.Equal(new[] { "1001:01", "1002:08" }, Company.Instance.Contracts.Select(x => x.Id + ":" + x.AcceptedVoucherType));
        }

        [Fact]
        public void ACompanyWithoutContractKeepsItsDetails()
        {
            Company.Instance.Name = "Corner Bakery";
            Company.Instance.Save();

            ResetSingletons();
            Company.Instance.Load();

            Assert.Equal("Corner Bakery", Company.Instance.Name);
            // Assert.Empty fails on null, so a company saved without contracts must load with an
            // empty list.
            Assert.Empty(Company.Instance.Contracts);
        }

        [Fact]
        public void AContractIsRefusedForAnExistingIdAnExistingTypeOrATypeThatIsNoMaster()
        {
            AddContract("1001", "01");

            // Each refused call must throw a warning-level EasyScanException; the message is
            // returned so every case can be matched to its resource text.
            Func<string, string, string> refusal = (id, type) =>
            {
                var ex = Assert.Throws<EasyScanException>(() => AddContract(id, type));
                Assert.Equal(EasyScanExceptionType.Warning, ex.Type);
                return ex.Message;
            };

            // Id 1001 is taken whatever the type, and type 01 is already under contract whatever
            // the id.
            Assert.Equal(Errors.AddExistingContract, refusal("1001", "08"));
            Assert.Equal(Errors.AddExistingProductType, refusal("1002", "01"));
            // 05 is only another product accepted with 01.
            Assert.Equal(Errors.AddWrongProductType, refusal("1003", "05"));
            Assert.Single(Company.Instance.Contracts);
        }

        [Fact]
        public void ACompanyWithoutNameOrWithASemicolonIsNotSaved()
        {
            var company = Company.Instance;
            Assert.Contains(Errors.CompanyNameNullOrEmpty, company.Validate());

            company.Name = "Corner Bakery";
            company.Street2 = "Building A; floor 2";
            // Once the company is named, the semicolon in the second street line is the only error
            // left.
            Assert.Equal(new[] { Errors.SemiColonInsideText }, company.Validate());

            var refused = Assert.Throws<EasyScanException>(() => company.Save());
            Assert.Equal(EasyScanExceptionType.Warning, refused.Type);
            // Validation stops Save before anything is written to the profile folder.
            Assert.False(File.Exists(Path.Combine(ProfilePath, "company.dat")));
        }

        [Fact]
        public void UsersAreFoundWhateverTheCaseAndCreatedWhenUnknown()
        {
            var anna = Company.Instance.GetUser("Anna");

            // Lookup ignores case: the second call returns the first instance and creates no user,
            // and the stored name keeps its first spelling.
            Assert.Same(anna, Company.Instance.GetUser("ANNA"));
            Assert.Equal(new[] { "Anna" }, Company.Instance.Users.Select(x => x.UserName));
            Assert.Empty(anna.Validate());
        }

        [Fact]
        public void AUserNameMustNotBeEmptyAVoucherOrHoldASemicolon()
        {
            Assert.Contains(Errors.UserNameNullOrEmpty, new User { UserName = "" }.Validate());
            // A name that reads as a voucher code built by Ocr is refused, like one holding a
            // semicolon.
            Assert.Contains(Errors.UserNameAsBarcode, new User { UserName = Ocr(1, 1050, Expiry, 1) }.Validate());
            Assert.Contains(Errors.UserNameWithSemiColon, new User { UserName = "anna;bob" }.Validate());

            // A Job refuses such a user when built, while a job without a user can be built but
            // refuses vouchers.
            Assert.Throws<EasyScanException>(() => new Job(new User { UserName = "anna;bob" }));
            Assert.Throws<EasyScanException>(() => new Job(null).AddVoucher(new Voucher(Ocr(1, 1050, Expiry, 1))));
        }

        [Fact]
        public void MasterVouchersAreReadFromTheListWithTheirNames()
        {
            var masters = MasterVouchersCollection.Instance;
            masters.Load();

            Assert.Equal(
                new[] { "01", "02", "03", "04", "08", "12", "13", "17", "18", "19", "22", "25" },
                masters.MasterVouchers.Select(x => x.MasterVoucherType));
            Assert.All(masters.MasterVouchers, x => Assert.False(string.IsNullOrEmpty(x.MasterVoucherName)));
            var meal = masters.MasterVouchers.First();
            Assert.Equal("Meal voucher", meal.MasterVoucherName);
            Assert.Equal(new[] { "05", "06" }, meal.OtherAcceptedProducts);
        }

        [Fact]
        public void OtherAcceptedProductsAreManagedAndCoveredByTheirMaster()
        {
            AddContract("1001", "01");
            AddContract("1002", "08");
            var job = new Job(Company.Instance.GetUser("anna"));
            // Type 05 has no contract of its own but is accepted through its master, 01.
            var otherProduct = job.AddVoucher(new Voucher(Ocr(5, 1050, Expiry, 1)));
            job.AddVoucher(new Voucher(Ocr(8, 1050, Expiry, 2)));

            Assert.Equal(JobLineStatus.Valid, otherProduct.Status);
            var covering = MasterVouchersCollection.Instance.GetMasterVouchersForJobLines(job.GetAcceptedJobLines());
            // The covering masters come back as 08 then 01, not in the order the vouchers were
            // added.
            Assert.Equal(new[] { "08", "01" }, covering.Select(x => x.MasterVoucherType));
        }

        [Fact]
        public void TheCompanyTheMasterListAndAJobSurviveSerialization()
        {
            AddContract("1001", "01");
            Company.Instance.Name = "Corner Bakery";
            var job = new Job(Company.Instance.GetUser("anna"));
            job.AddVoucher(new Voucher(Ocr(1, 1050, Expiry, 1)));

            var company = RoundTrip(Company.Instance);
            var masters = RoundTrip(MasterVouchersCollection.Instance);
            var copy = RoundTrip(job);

            // The copies must keep their loaded flags, the company's fields and contracts, and the
            // job's count of accepted vouchers.
            Assert.True(company.IsLoaded);
            Assert.Equal("Corner Bakery", company.Name);
            Assert.Equal(new[] { "1001:01" }, company.Contracts.Select(x => x.Id + ":" + x.AcceptedVoucherType));
            Assert.True(masters.IsLoaded);
            Assert.Equal(12, masters.MasterVouchers.Count);
            Assert.Equal(1, copy.VoucherAccepted);
        }

        private static T RoundTrip<T>(T value)
        {
            var formatter = new BinaryFormatter();
            using (var stream = new MemoryStream())
            {
                formatter.Serialize(stream, value);
                // Serialize leaves the stream at its end, and Deserialize reads from the current
                // position, so the stream must be rewound first.
                stream.Position = 0;
                return (T)formatter.Deserialize(stream);
            }
        }

        [Fact]
        public void MovingTheProfileFolderMovesWhereRepositoriesReadAndWrite()
        {
            AddContract("1001", "01");
            var user = Company.Instance.GetUser("anna");
            var job = new Job(user);
            job.AddVoucher(new Voucher(Ocr(1, 1050, Expiry, 1)));
            job.Save();
            var repository = new CompanyRepository();
            Company.Instance.Name = "Corner Bakery";

            var moved = Path.Combine(ProfilePath, "moved");
            // The repository made before the change still writes to the new folder, so its folder
            // is not fixed when it is created.
            Config.Default.ProfilePath = moved;
            repository.Save(Company.Instance);
            var jobThere = new Job(user);
            jobThere.Load();

            Assert.True(File.Exists(Path.Combine(moved, "company.dat")));
            Assert.False(File.Exists(Path.Combine(ProfilePath, "company.dat")));
            Assert.Empty(jobThere.JobLines);
        }
    }
}
