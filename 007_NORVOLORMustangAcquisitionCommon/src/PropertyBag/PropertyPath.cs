namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag
{
    using System;
    using System.Globalization;
    using System.Linq;

    /// <summary>
    /// The dotted path of a property, "Root.Child.Leaf"; the key of every bag. A path made from an
    /// enum id carries that id's <see cref="PropertyAttribute"/>.
    /// </summary>
    [Serializable]
    public class PropertyPath : ICloneable, IEquatable<PropertyPath>
    {
        private const char Separator = '.';

        private string path;

        [NonSerialized]
        private PropertyAttribute propertyAttribute;

        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyPath"/> class.
        /// </summary>
        /// <param name="path">The dotted path (cannot be null).</param>
        public PropertyPath(string path)
        {
            if (path == null)
            {
                throw new ArgumentNullException("path");
            }

            this.path = path;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyPath"/> class with the child path
        /// placed under the root path.
        /// </summary>
        public PropertyPath(PropertyPath root, PropertyPath child)
            : this(Combine(root, child))
        {
            propertyAttribute = child.propertyAttribute;
        }

        /// <summary>
        /// Gets the attribute of the enum id the path was made from, or null.
        /// </summary>
        public PropertyAttribute PropertyAttribute
        {
            get { return propertyAttribute; }
        }

        /// <summary>
        /// Gets the first segment of the path.
        /// </summary>
        public string RootPath
        {
            get
            {
                var index = path.IndexOf(Separator);
                return index < 0 ? path : path.Substring(0, index);
            }
        }

        /// <summary>
        /// Gets the path below the first segment; empty when there is none.
        /// </summary>
        public string ChildPath
        {
            get
            {
                var index = path.IndexOf(Separator);
                return index < 0 ? string.Empty : path.Substring(index + 1);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the path has more than one segment.
        /// </summary>
        public bool HasChild
        {
            get { return path.IndexOf(Separator) >= 0; }
        }

        /// <summary>
        /// Makes the path of an id: an enum's member name (with its attribute), else the id's text.
        /// </summary>
        public static PropertyPath Create<TId>(TId propertyId)
        {
            if (propertyId == null)
            {
                throw new ArgumentNullException("propertyId");
            }

            var other = propertyId as PropertyPath;
            if (other != null)
            {
                return (PropertyPath)other.Clone();
            }

            return new PropertyPath(Convert.ToString(propertyId, CultureInfo.InvariantCulture)) { propertyAttribute = GetAttribute(propertyId) };
        }

        /// <summary>
        /// Makes the path of an id placed under a root path.
        /// </summary>
        public static PropertyPath Create<TId>(PropertyPath rootPath, TId propertyId)
        {
            var result = new PropertyPath(rootPath);
            result.AppendChild(propertyId);
            return result;
        }

        /// <summary>
        /// Joins two paths with the separator; an empty side gives the other one.
        /// </summary>
        public static string Combine(string rootPath, string childPath)
        {
            if (string.IsNullOrEmpty(rootPath))
            {
                return childPath;
            }

            return string.IsNullOrEmpty(childPath) ? rootPath : rootPath + Separator + childPath;
        }

        /// <summary>
        /// Appends an id as the last segment of this path.
        /// </summary>
        public void AppendChild<TId>(TId propertyId)
        {
            var child = Create(propertyId);
            path = Combine(path, child.path);
            propertyAttribute = child.propertyAttribute;
        }

        /// <summary>
        /// Reads the first segment as an id of the given type (a string or an enum member name).
        /// </summary>
        public T GetRootId<T>()
        {
            if (typeof(T).IsEnum)
            {
                return (T)Enum.Parse(typeof(T), RootPath);
            }

            return (T)Convert.ChangeType(RootPath, typeof(T), CultureInfo.InvariantCulture);
        }

        /// <inheritdoc />
        public object Clone()
        {
            return new PropertyPath(path) { propertyAttribute = propertyAttribute };
        }

        /// <inheritdoc />
        public bool Equals(PropertyPath other)
        {
            return !ReferenceEquals(other, null) && string.Equals(path, other.path, StringComparison.Ordinal);
        }

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            return Equals(obj as PropertyPath);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            return StringComparer.Ordinal.GetHashCode(path);
        }

        /// <inheritdoc />
        public override string ToString()
        {
            return path;
        }

        /// <summary>Compares two paths by their text.</summary>
        public static bool operator ==(PropertyPath left, PropertyPath right)
        {
            return ReferenceEquals(left, null) ? ReferenceEquals(right, null) : left.Equals(right);
        }

        /// <summary>Compares two paths by their text.</summary>
        public static bool operator !=(PropertyPath left, PropertyPath right)
        {
            return !(left == right);
        }

        /// <summary>Gives the text of a path.</summary>
        public static implicit operator string(PropertyPath propertyPath)
        {
            return ReferenceEquals(propertyPath, null) ? null : propertyPath.path;
        }

        /// <summary>Makes a path of a text.</summary>
        public static implicit operator PropertyPath(string path)
        {
            return path == null ? null : new PropertyPath(path);
        }

        private static PropertyAttribute GetAttribute<TId>(TId propertyId)
        {
            var type = propertyId.GetType();
            var field = type.IsEnum ? type.GetField(propertyId.ToString()) : null;
            return field == null ? null : field.GetCustomAttributes(typeof(PropertyAttribute), false).Cast<PropertyAttribute>().SingleOrDefault();
        }
    }
}
