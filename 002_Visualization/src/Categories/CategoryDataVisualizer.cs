/*
 * Registers with the visualizer base under the name Categories for resolved category data, passing
 * on the model's Init, Reset and Visualize. It prints the model's whole tree each time DataChanged
 * fires, building the text first and writing it with one Console.Write.
 */
using System;
using System.Text;
using rage.ToolLib.DataStructures;
using Visualization.Core;

namespace Visualization.Categories
{
    /// <summary>
    /// Writes the category tree to the console, each category indented by its depth.
    /// </summary>
    public class CategoryDataVisualizer : ModelVisualizer
    {
        public CategoryDataVisualizer(ICategoryDataModel model)
            : base("Categories", VisualizationType.ResolvedCategoryData, model.Init, model.Reset, model.Visualize)
        {
            model.DataChanged += OnDataChanged;
        }

        private static void OnDataChanged(Tree<CategoryData> data)
        {
            var text = new StringBuilder("Categories:" + Environment.NewLine);
            // The root sits at depth 1, so it is indented two spaces and its children four; a null
            // root prints only the header.
            AppendNode(text, data.Root, 1);
            Console.Write(text);
        }

        private static void AppendNode(StringBuilder text, TreeNode<CategoryData> node, int depth)
        {
            if (node != null)
            {
                text.AppendLine(new string(' ', 2 * depth) + ConsoleText.Describe(node.Data));
                foreach (TreeNode<CategoryData> child in node.Children)
                {
                    AppendNode(text, child, depth + 1);
                }
            }
        }
    }
}
