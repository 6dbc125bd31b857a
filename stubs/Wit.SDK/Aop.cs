// Stand-in for the maker's SDK bean context (Wit.SDK.Modular.Aop): one instance per marked class, properties filled by type.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Wit.SDK.Modular.Aop.Attribute
{
    /// <summary>
    /// The class is created once by the application context.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class CompomentAttribute : System.Attribute { }

    /// <summary>
    /// The property is filled with the bean of its type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ResourceAttribute : System.Attribute { }

    /// <summary>
    /// The method runs once every bean has its resources.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class PostConstructAttribute : System.Attribute { }
}

namespace Wit.SDK.Modular.Aop.Interface
{
    public interface IApplicationContext
    {
        T GetBean<T>();
    }
}

namespace Wit.SDK.Modular.Aop.Context
{
    using Wit.SDK.Modular.Aop.Attribute;
    using Wit.SDK.Modular.Aop.Interface;

    /// <summary>
    /// Creates every [Compoment] class of the given assemblies, fills their [Resource]
    /// properties, then runs their [PostConstruct] methods.
    /// </summary>
    public class ApplicationContext : IApplicationContext
    {
        private readonly List<object> beans = new List<object>();

        public ApplicationContext(params Assembly[] assemblies)
        {
            foreach (Type type in assemblies.SelectMany(a => a.GetTypes()))
            {
                if (!type.IsAbstract && type.GetCustomAttribute<CompomentAttribute>() != null)
                    beans.Add(Activator.CreateInstance(type));
            }
            foreach (object bean in beans)
            {
                foreach (PropertyInfo property in bean.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (property.GetCustomAttribute<ResourceAttribute>() == null) continue;
                    object resource = Find(property.PropertyType);
                    if (resource == null) throw new InvalidOperationException("No bean of type " + property.PropertyType.FullName);
                    property.SetValue(bean, resource);
                }
            }
            foreach (object bean in beans)
            {
                foreach (MethodInfo method in bean.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (method.GetCustomAttribute<PostConstructAttribute>() != null) method.Invoke(bean, null);
                }
            }
        }

        private object Find(Type type)
        {
            return beans.FirstOrDefault(b => type.IsInstanceOfType(b));
        }

        public T GetBean<T>()
        {
            return (T)Find(typeof(T));
        }
    }
}
