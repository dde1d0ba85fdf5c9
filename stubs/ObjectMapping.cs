// Stand-in for ABP's Volo.Abp.ObjectMapping and Volo.Abp.AutoMapper: object mapping handed on to AutoMapper.
using System.Reflection;
using AutoMapper;
using Microsoft.Extensions.Options;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Modularity;

namespace Volo.Abp.ObjectMapping
{
    public interface IObjectMapper
    {
        TDestination Map<TSource, TDestination>(TSource source);

        TDestination Map<TSource, TDestination>(TSource source, TDestination destination);
    }
}

namespace Volo.Abp.AutoMapper
{
    using Volo.Abp.ObjectMapping;

    /// <summary>
    /// Host part: the assemblies whose AutoMapper profiles the host adds.
    /// </summary>
    public class AbpAutoMapperOptions
    {
        public List<Assembly> Assemblies { get; } = new();

        /// <summary>
        /// Unlike ABP's AddMaps, which also takes a flag to validate the profiles, this only
        /// records the module's assembly.
        /// </summary>
        public void AddMaps<TModule>() where TModule : IAbpModule => Assemblies.Add(typeof(TModule).Assembly);
    }

    public class AutoMapperObjectMapper(IOptions<AbpAutoMapperOptions> options) : IObjectMapper, ISingletonDependency
    {
        private readonly IMapper _mapper = new MapperConfiguration(c => c.AddMaps(options.Value.Assemblies)).CreateMapper();

        public TDestination Map<TSource, TDestination>(TSource source) => _mapper.Map<TSource, TDestination>(source);

        public TDestination Map<TSource, TDestination>(TSource source, TDestination destination)
            => _mapper.Map(source, destination);
    }
}
