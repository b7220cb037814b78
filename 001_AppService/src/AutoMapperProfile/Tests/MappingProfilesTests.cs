using System;
using System.Linq;
using AutoMapper;
using AutoMapper.Internal;
using Xunit;

namespace AppService.AutoMapperProfile.Tests
{
    /// <summary>
    /// The mapping configuration of every profile of the service, as the program builds and asserts
    /// it at start.
    /// </summary>
    public class MappingProfilesTests
    {
        private readonly MapperConfiguration configuration = new(cfg => cfg.AddMaps(typeof(ConvertIPMappingProfile).Assembly));

        [Fact]
        public void AllProfiles_ConfigurationIsValid()
        {
            configuration.AssertConfigurationIsValid();
        }

        /// <summary>
        /// An enum-to-enum map gives, for each source member, the destination member of the same
        /// name where the destination has one.
        /// </summary>
        [Fact]
        public void EnumMaps_GiveTheNamesakeMember()
        {
            IMapper mapper = configuration.CreateMapper();
            var wrong = configuration.Internal().GetAllTypeMaps()
                .Where(map => map.SourceType.IsEnum && map.DestinationType.IsEnum)
                .SelectMany(map => Enum.GetNames(map.SourceType)
                    .Where(name => Enum.IsDefined(map.DestinationType, name))
                    .Where(name => !Equals(mapper.Map(Enum.Parse(map.SourceType, name), map.SourceType, map.DestinationType), Enum.Parse(map.DestinationType, name)))
                    .Select(name => $"{map.SourceType.FullName}.{name} -> {map.DestinationType.FullName}"))
                .ToList();

            Assert.True(wrong.Count == 0, string.Join(Environment.NewLine, wrong));
        }
    }
}
