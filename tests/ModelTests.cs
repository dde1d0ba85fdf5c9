/*
 * Checks the model-side helpers: enum descriptions and dictionaries from three helper classes,
 * property copying by ToMapped and the AutoMapper ignore extensions, the settings two provider
 * pairs define, and small behaviours of the shared DTOs and models. Each test builds its inputs
 * directly, without starting the app.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using AutoMapper;
using Volo.Abp.Settings;
using Xunit;
using TelvarelCommon = Oblalix.Web.Common.HelperTelvarel.CommonHelper;
using TelvarelEnum = Oblalix.Web.Common.HelperTelvarel.EnumHelper;

namespace Oblalix.Web.Common.Tests;

public class ModelTests
{
    public enum Color
    {
        /// <summary>
        /// Red has a description and Green has none, so each helper's fallback for a missing
        /// description shows.
        /// </summary>
        [Description("红色")] Red = 1,
        Green = 2
    }

    public enum Shape
    {
        [Description("圆")] Circle = 1,
        Square = 2
    }

    [Fact]
    public void Enum_helpers_give_descriptions_and_dictionaries()
    {
        Assert.Equal("红色", EnumHelper.GetDescription(Color.Red));
        Assert.Equal("Green", EnumHelper.GetDescription(typeof(Color), "2"));
        // A value with no member comes back as its number.
        Assert.Equal("99", EnumHelper.GetDescription((Color)99));
        Assert.Equal(Color.Green, EnumHelper.GetEnum(typeof(Color), "Green"));
        Assert.Equal(new Dictionary<string, string> { ["Red"] = "红色", ["Green"] = "Green" }, EnumHelper.ToDictionary<Color>());
        Assert.Equal(new Dictionary<int, string> { [1] = "红色", [2] = "Green" }, EnumHelper.ToIntDictionary<Color>());
        // ToElegantDictionary is keyed by description, falling back to the name, so the keys are
        // "红色" and "Green".
        Assert.Equal(new Dictionary<string, Color> { ["红色"] = Color.Red, ["Green"] = Color.Green }, EnumHelper.ToElegantDictionary<Color>());

        Assert.Equal("红色", TelvarelCommon.GetEnumDescriptionName<Color>(1));
        Assert.Equal("Green", TelvarelCommon.GetEnumDescriptionName<Color>(2));
        // An undefined value gives null here, unlike EnumHelper, which returns the number.
        Assert.Null(TelvarelCommon.GetEnumDescriptionName<Color>(3));
        Assert.Equal(new[] { "Red", "Green" }, TelvarelCommon.GetNamesArr<Color>());
        Assert.Equal(new Dictionary<int, string> { [1] = "红色", [2] = "Green" }, TelvarelCommon.GetDescDict<Color>());

        Assert.Equal(new Dictionary<int, string> { [1] = "红色", [2] = "Green" }, TelvarelEnum.GetDescriptionDictionary<Color>());
        Assert.Equal("红色", TelvarelEnum.GetDescription(Color.Red));
        Assert.Null(TelvarelEnum.GetDescription<Color>((int?)null));
        Assert.Null(TelvarelEnum.GetDescription<Color>(3));
        Assert.Equal("Square", TelvarelEnum.GetDescription(Shape.Square));
        // With fallbackToName off, a member without a description gives null instead of its name.
        Assert.Null(TelvarelEnum.GetDescription<Shape>(2, fallbackToName: false));
        Assert.Equal("圆", TelvarelEnum.GetDescription<Shape>(1));
    }

    public class Source
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int Count { get; set; }
        public string Number { get; set; }
        public string Bad { get; set; }
        public Guid? TenantId { get; set; }
        public string ConcurrencyStamp { get; set; }
    }

    public class Target
    {
        /// <summary>
        /// The non-default initial values show which properties a mapping leaves untouched.
        /// </summary>
        public int Id { get; set; } = -1;
        public string NAME { get; set; }
        public int? Count { get; set; }
        public int Number { get; set; }
        public int Bad { get; set; }
        public Guid? TenantId { get; set; }
        public string ConcurrencyStamp { get; set; } = "kept";
        public string OnlyHere { get; set; } = "kept";
    }

    [Fact]
    public void Mapping_helpers_copy_convert_and_ignore_properties()
    {
        var source = new Source { Id = 7, Name = "n", Count = 3, Number = "12", Bad = "x", TenantId = Guid.NewGuid(), ConcurrencyStamp = "s" };

        // The ignore list is matched regardless of case, so "id" keeps Id at -1.
        var copy = source.ToMapped<Source, Target>(new[] { "id" });
        // Name reaches NAME despite the different case, and "12" converts to 12. "x" cannot
        // convert, so Bad stays at int's default 0.
        Assert.Equal((-1, "n", (int?)3, 12, 0), (copy.Id, copy.NAME, copy.Count, copy.Number, copy.Bad));
        // A null source gives null instead of throwing.
        Assert.Null(((Source)null).ToMapped<Source, Target>());

        // Bad is ignored because AutoMapper would fail converting "x" to an int at map time. The
        // extensions ignore destination members with no source (OnlyHere), Id and TenantId, and
        // ConcurrencyStamp.
        var mapper = new MapperConfiguration(c => c.CreateMap<Source, Target>()
            .ForMember(x => x.Bad, o => o.Ignore())
            .IgnoreAllPropertiesDestinationWithout().IgnoreIdAndTenantId().IgnoreConcurrencyStamp()).CreateMapper();
        // Without those ignores, OnlyHere would have no source and fail this check.
        mapper.ConfigurationProvider.AssertConfigurationIsValid();
        var mapped = mapper.Map<Target>(source);
        Assert.Equal((-1, (Guid?)null, "kept", "kept", (int?)3, 12), (mapped.Id, mapped.TenantId, mapped.ConcurrencyStamp, mapped.OnlyHere, mapped.Count, mapped.Number));
    }

    [Fact]
    public void Setting_providers_define_their_settings_and_defaults()
    {
        var common = new SettingDefinitionContext();
        new AppInformationSettingProvider().Define(common);
        new GridStyleSettingProvider().Define(common);
        var universal = new SettingDefinitionContext();
        new Oblalix.Cloud.Universal.AppInformationSettingProvider().Define(universal);
        new Oblalix.Cloud.Universal.GridStyleSettingProvider().Define(universal);

        // Both provider pairs must agree on every setting checked here, except AppTitle's default,
        // which is checked after the loop.
        foreach (var settings in new[] { common.Settings, universal.Settings })
        {
            Assert.Equal("", settings[AppInformationSettingNames.HomeTitle].DefaultValue);
            Assert.Equal("Default", settings[GridStyleSettingNames.TableSize].DefaultValue);
            Assert.Equal("true", settings[GridStyleSettingNames.Bordered].DefaultValue);
            var position = settings[GridStyleSettingNames.PaginationPosition];
            Assert.Equal(("bottomRight", true, true, false), (position.DefaultValue, position.IsVisibleToClients, position.IsInherited, position.IsEncrypted));
            // Providers keep the order WithProviders was given them.
            Assert.Equal(new[] { "D", "C", "G", "T" }, position.Providers);
            Assert.False(settings[AppInformationSettingNames.AppTitle].IsVisibleToClients);
        }
        Assert.Equal("示例应用", common.Settings[AppInformationSettingNames.AppTitle].DefaultValue);
        Assert.Equal("", universal.Settings[AppInformationSettingNames.AppTitle].DefaultValue);
    }

    /// <summary>
    /// These empty classes give the generic bases concrete types to create.
    /// </summary>
    public class Keyed : QueryResultDto<string>;

    public class Dated : PureDto<int>;

    [Fact]
    public void Models_behave_as_their_comments_say()
    {
        var picture = new UploadFileResponseModel { FileName = "a.b.PNG" };
        Assert.True(picture.IsPicture());
        // The extension is taken after the last dot and keeps its case, and the picture check
        // still accepts ".PNG".
        Assert.Equal(".PNG", picture.Extension);
        Assert.False(new UploadFileResponseModel { FileName = "doc.txt" }.IsPicture());
        Assert.False(new UploadFileResponseModel { FileName = "photo" }.IsPicture());
        // A set Extension decides, even when the file name has no extension.
        Assert.True(new UploadFileResponseModel { FileName = "x", Extension = ".webp" }.IsPicture());

        // With no Id the key is an empty string, not null.
        Assert.Equal("", new Keyed().GetObjectKey());
        Assert.Equal("k1", new Keyed { Id = "k1" }.GetObjectKey());

        var result = new OptionalResult<string>();
        Assert.True(result.HasResult);
        result.HasResult = false;
#pragma warning disable CS0612
        Assert.False(result.IsThereResult);
#pragma warning restore CS0612

        // An empty PureDto passes its own validation with no results.
        Assert.Empty(new Dated().Validate(new ValidationContext(new Dated())));
    }
}
