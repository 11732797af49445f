/*
 * Turns category packets into a tree of per-category mix values shaped by a fixed category
 * hierarchy. Init must run first. It reads a binary metadata file into an offset-to-name lookup,
 * then reads an XML file into a parent-to-children tree of category names. Visualize decodes only
 * the last packet: a count, one name offset per category, then one record of values per category.
 * It joins the records to the hierarchy by name, rebuilds m_data from them and raises DataChanged
 * with it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using rage.Compiler;
using rage.ToolLib;
using Visualization.Core;
using rage.ToolLib.DataStructures;

namespace Visualization.Categories
{
    public class CategoryDataModel : ICategoryDataModel
    {
        #region Fields
        /// <summary>
        /// Supplies the path prefix and the two file names, and the byte order used when reading
        /// the metadata file.
        /// </summary>
        private readonly ICategoryDataConfig m_config;

        /// <summary>
        /// Used to look up the hash string from the offset
        /// </summary>
        private readonly ICompiledObjectLookup m_objectLookup;
        /// <summary>
        /// The latest category data
        /// </summary>
        private readonly Tree<CategoryData> m_data;
        /// <summary>
        /// The category-to-parent-category lookup
        /// </summary>
        private readonly Tree<string> m_categoryHierarchyTree;
        #endregion

        #region Events
        /// <summary>
        /// Raised when <see cref="m_data"/> has been refreshed
        /// </summary>
        public event Action<Tree<CategoryData>> DataChanged
        {
            add { m_dataChanged += value; }
            remove { m_dataChanged -= value; }
        }
        private Action<Tree<CategoryData>> m_dataChanged;
        #endregion

        #region Constructor
        /// <summary>
        /// The constructor initializes just our objects
        /// </summary>
        public CategoryDataModel(ICategoryDataConfig config)
        {
            if (config == null) throw new ArgumentNullException("config");

            m_config = config;
            m_data = new Tree<CategoryData>();
            m_categoryHierarchyTree = new Tree<string>();
            m_objectLookup = new CompiledObjectLookup(true);
        }
        #endregion

        /// <summary>
        /// The lookup is built before the hierarchy, and either step throws ApplicationException if
        /// its file is missing. The method returns true whenever it finishes without throwing.
        /// </summary>
        public bool Init()
        {
            BuildObjectLookup();
            BuildCategoryHierarchy();

            return true;
        }

        /// <summary>
        /// Clears the tree to a null root and passes it to DataChanged subscribers.
        /// </summary>
        public void Reset()
        {
            m_data.Root = null;
            m_dataChanged.Raise(m_data);
        }

        /// <summary>
        /// Packets before the last are ignored, and Last throws on an empty sequence. The three
        /// reads share the stream position, so count, names and records must be read in this order.
        /// The root is cleared first, so if a read throws the tree is left empty and DataChanged is
        /// not raised.
        /// </summary>
        public void Visualize(IEnumerable<VisualizerPacket> packets)
        {
            m_data.Root = null;

            // Only deserialize the last packet received
            VisualizerPacket last = packets.Last();
            Stream stream = last.Data;

            ushort numCategories = GetNumCategories(stream, last.IsBigEndian);
            IList<string> categoryNames = GetCategoryNames(stream, last.IsBigEndian, numCategories);
            CreateData(stream, last.IsBigEndian, categoryNames, numCategories);
            m_dataChanged.Raise(m_data);
        }

        [Conditional("DEBUG")]
        private static void DebugCheckPacketValidity(IEnumerable<VisualizerPacket> packets)
        {
            foreach (VisualizerPacket packet in packets)
            {
                if (packet.Type != VisualizationType.ResolvedCategoryData || packet.Size == 0)
                {
                    throw new ArgumentException(string.Format("CategoryDataVisualizer: Invalid packet with type: {0} and size: {1}.", packet.Type, packet.Size));
                }
            }
        }

        /// <summary>
        /// Each record is 34 bytes: seven 4-byte floats followed by three 16-bit values, read in
        /// exactly this order. Records are keyed by name, so if two offsets resolve to the same
        /// name, Add throws ArgumentException.
        /// </summary>
        private void CreateData(Stream data, bool isBigEndian, IList<string> categoryNames, ushort numCategories)
        {
            var dataLookup = new Dictionary<string, CategoryData>();
            for (int i = 0; i < numCategories; ++i)
            {
                var newData = new CategoryData { Name = categoryNames[i] };

                var temp = new byte[4];
                temp = data.ReadData(isBigEndian, temp);
                newData.Volume = BitConverter.ToSingle(temp, 0);
                temp = data.ReadData(isBigEndian, temp);
                newData.DistanceRollOffScale = BitConverter.ToSingle(temp, 0);
                temp = data.ReadData(isBigEndian, temp);
                newData.OcclusionDamping = BitConverter.ToSingle(temp, 0);
                temp = data.ReadData(isBigEndian, temp);
                newData.EnvironmentalFilterDamping = BitConverter.ToSingle(temp, 0);
                temp = data.ReadData(isBigEndian, temp);
                newData.SourceReverbDamping = BitConverter.ToSingle(temp, 0);
                temp = data.ReadData(isBigEndian, temp);
                newData.DistanceReverbDamping = BitConverter.ToSingle(temp, 0);
                temp = data.ReadData(isBigEndian, temp);
                newData.EnvironmentalLoudness = BitConverter.ToSingle(temp, 0);

                // The last three fields are 16 bits wide. Pitch is signed and the two cutoffs are
                // unsigned.
                temp = new byte[2];
                temp = data.ReadData(isBigEndian, temp);
                newData.Pitch = BitConverter.ToInt16(temp, 0);
                temp = data.ReadData(isBigEndian, temp);
                newData.LpfCutoff = BitConverter.ToUInt16(temp, 0);
                temp = data.ReadData(isBigEndian, temp);
                newData.HpfCutoff = BitConverter.ToUInt16(temp, 0);

                dataLookup.Add(newData.Name, newData);
            }
            // Build the tree
            BuildCategoryDataTree(dataLookup);
        }

        /// <summary>
        /// The root record is looked up by the hierarchy root's name, so this throws if Init has
        /// not built the hierarchy or if the packet has no record for the root.
        /// </summary>
        private void BuildCategoryDataTree(IDictionary<string, CategoryData> categoryDataLookup)
        {
            m_data.Root = new TreeNode<CategoryData>(null) { Data = categoryDataLookup[m_categoryHierarchyTree.Root.Data] };
            BuildCategoryDataTree(m_data.Root, m_categoryHierarchyTree.Root, categoryDataLookup);
        }

        /// <summary>
        /// Walks the hierarchy depth first and copies its shape. A child with no record in the
        /// packet is skipped together with its whole subtree.
        /// </summary>
        private static void BuildCategoryDataTree(TreeNode<CategoryData> categoryNode, TreeNode<string> categoryHierarchyNode, IDictionary<string, CategoryData> categoryDataLookup)
        {
            foreach (TreeNode<string> child in categoryHierarchyNode.Children)
            {
                CategoryData categoryData;
                if (categoryDataLookup.TryGetValue(child.Data, out categoryData))
                {
                    var newDataNode = new TreeNode<CategoryData>(categoryNode) { Data = categoryData };
                    categoryNode.Children.Add(newDataNode);
                    BuildCategoryDataTree(newDataNode, child, categoryDataLookup);
                }
            }
        }

        /// <summary>
        /// Each name is a 4-byte offset resolved through the metadata lookup. An unresolved offset
        /// such as 1234 becomes the string "1234", which attaches to the tree only if a hierarchy
        /// category has that exact name.
        /// </summary>
        private IList<string> GetCategoryNames(Stream data, bool isBigEndian, ushort numCategories)
        {
            List<string> names = new List<string>();
            byte[] temp = new byte[4];
            for (int i = 0; i < numCategories; ++i)
            {
                temp = data.ReadData(isBigEndian, temp);
                uint offset = BitConverter.ToUInt32(temp, 0);
                string hash = m_objectLookup.GetNameFromOffset(offset);
                if (string.IsNullOrEmpty(hash))
                {
                    hash = offset.ToString();
                }
                names.Add(hash);
            }
            return names;
        }

        /// <summary>
        /// The first two bytes of a packet hold the category count.
        /// </summary>
        private static ushort GetNumCategories(Stream data, bool isBigEndian)
        {
            byte[] temp = new byte[2];
            temp = data.ReadData(isBigEndian, temp);
            return BitConverter.ToUInt16(temp, 0);
        }

        /// <summary>
        /// The file is a chunked layout. After the first 4 bytes, a size at byte 4 gives the length
        /// of chunk one, whose data starts at byte 8. Its end holds chunk two's size, and the
        /// lookup follows chunk two. For example, sizes 100 and 40 put the second size at byte 108
        /// and the lookup at byte 152.
        /// </summary>
        private void BuildObjectLookup()
        {
            string metaDataFilePath = m_config.Root + m_config.CategoryMetaDataFile;

            if (!File.Exists(metaDataFilePath))
            {
                // This is fatal - do not continue loading
                throw new ApplicationException("CategoryDataVisualizer: Could not load \"Categories\" metadata from: " + metaDataFilePath);
            }

            // Read the metadata into the ObjectLookup
            using (FileStream stream = File.OpenRead(metaDataFilePath))
            {
                var temp = new byte[4];
                stream.Read(temp, 0, 4);
                uint size = GetChunkSize(stream);
                stream.Seek(size + 8, SeekOrigin.Begin);
                uint size2 = GetChunkSize(stream);
                stream.Seek(size + size2 + 12, SeekOrigin.Begin);
                // Clearing first means a repeated Init replaces the old names instead of adding to
                // them.
                m_objectLookup.Clear();
                m_objectLookup.Deserialize(stream, m_config.IsBigEndian);
            }
        }

        /// <summary>
        /// Every Category element under the document root is a node keyed by its name attribute.
        /// All nodes are created before any links are made, so a CategoryRef may name a category
        /// defined later in the file. A duplicate name makes ToDictionary throw, and an undefined
        /// CategoryId throws KeyNotFoundException.
        /// </summary>
        private void BuildCategoryHierarchy()
        {
            string categoryFilePath = m_config.Root + m_config.CategoryDataFile;

            if (!File.Exists(categoryFilePath))
            {
                // This is fatal - do not continue loading
                throw new ApplicationException("CategoryDataVisualizer: Could not load \"Categories\" data from: " + categoryFilePath);
            }

            XDocument categoriesDoc = XDocument.Load(categoryFilePath);

            var categories = categoriesDoc.Root.Elements(XName.Get("Category"));

            var categoryLookup = categories.Select(category => category.Attribute(XName.Get("name")).Value).ToDictionary(categoryName => categoryName, categoryName => new TreeNode<string>(null) { Data = categoryName });

            // Create the parent-to-children tree from the data
            foreach (var category in categories)
            {
                TreeNode<string> categoryNode = categoryLookup[category.Attribute("name").Value];
                IEnumerable<string> categoryRefs =
                        category.Elements(XName.Get("CategoryRef")).Select(
                                categoryRef => categoryRef.Element(XName.Get("CategoryId")).Value);

                foreach (string categoryRef in categoryRefs)
                {
                    TreeNode<string> child = categoryLookup[categoryRef];
                        
                    // A category may have only one parent. A second claim throws and names all
                    // three categories involved.
                    if (child.Parent == null)
                    {
                        child.Parent = categoryNode;
                        categoryNode.Children.Add(child);
                    }
                    else
                    {
                        throw new ApplicationException(string.Format("CategoryDataVisualizer: Error parsing category hierarchy data. Category: \"{0}\" already has parent category: \"{1}\" but is being claimed by category: \"{2}\"", categoryRef, child.Parent.Data, categoryNode.Data));
                    }
                }
            }

            // The root is the first parentless node the dictionary yields, and First throws if
            // there is none, for example when the file has no categories. Any other parentless
            // categories and their subtrees are left out of the tree.
            m_categoryHierarchyTree.Root =
                (from keyValue in categoryLookup where keyValue.Value.Parent == null select keyValue).First().Value;
        }

        /// <summary>
        /// Reads a 4-byte size at the stream's current position and advances past it. The bytes
        /// follow the configured file byte order rather than a packet's, and BitConverter reads
        /// them in machine order, so they are flipped for big-endian files.
        /// </summary>
        private uint GetChunkSize(Stream data)
        {
            byte[] szBytes = new byte[4];
            data.Read(szBytes, 0, 4);
            if (m_config.IsBigEndian)
            {
                szBytes = szBytes.Reverse();
            }
            return BitConverter.ToUInt32(szBytes, 0);
        }
    }
}
