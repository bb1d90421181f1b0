/*
 * Holds a fixed table of templates, each listing merge counts per sheet index, and looks up a
 * count by template id and sheet index, returning 0 when either is absent.
 */
using System.Collections.Generic;
using System.Linq;

namespace SpireDemo01.Model
{
    internal class Constant
    {
        public static List<Template> Templates = new List<Template>();
        /// <summary>
        /// The static constructor replaces the field's first empty list with the table, so
        /// Templates is filled before any member of Constant is first used.
        /// </summary>
        static Constant()
        {
            Templates = new List<Template>()
            {
                new Template
                {
                    Id = 1,
                                        MergeCounts = new List<CellMerge>{
                        new CellMerge
                        {
                            SheetIndex=0,
                            MergeCount=1,
                        },
                        new CellMerge
                        {
                            SheetIndex=1,
                            MergeCount=8,
                        },
                        new CellMerge
                        {
                            SheetIndex=2,
                            MergeCount=7,
                        },
                        new CellMerge
                        {
                            SheetIndex=3,
                            MergeCount=1,
                        },
                        new CellMerge
                        {
                            SheetIndex=4,
                            MergeCount=1,
                        }
                    }
                },
            };
        }
        /// <summary>
        /// Example: GetMergeCount(1, 1) returns 8, GetMergeCount(1, 5) returns 0 because template 1
        /// lists only sheets 0 to 4, and GetMergeCount(2, 0) returns 0 because no template has id
        /// 2.
        /// </summary>
        public static int GetMergeCount(int id, int idx)
        {
            var template = Templates.FirstOrDefault(tpl => tpl.Id == id);
            if (template == null)
            {
                return 0;
            }

            return template.MergeCounts.FirstOrDefault(mc => mc.SheetIndex == idx)?.MergeCount ?? 0;
        }
    }
}
