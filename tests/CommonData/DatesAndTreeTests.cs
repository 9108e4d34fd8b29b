/*
 * Tests date ranges, gap merging, the weekday mask, the object and node trees, the tree-node
 * sorter and a file-information record. Each test builds its own objects from a fixed day or a
 * fresh root and checks only what the public members return. Date results are built from whole
 * hours after midnight, so overlap and intersection cases can be read off directly.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using DalleRex.CommonData;
using Xunit;

namespace Valmebex.Tests.CommonData
{
    public class DatesAndTreeTests
    {
        static readonly DateTime Day = new DateTime(2024, 3, 1);

        [Fact]
        public void DateRangesOverlapJoinAndIntersect()
        {
            // Morning (6–12) and noon (11–14) overlap for one hour; night (20–22) touches neither.
            DateRange morning = new DateRange(Day.AddHours(6), Day.AddHours(12));
            DateRange noon = new DateRange(Day.AddHours(11), Day.AddHours(14));
            DateRange night = new DateRange(Day.AddHours(20), Day.AddHours(22));

            Assert.True(morning.Overlaps(noon));
            Assert.False(morning.Overlaps(night));
            // Smallest gives the intersection, 11–12, and null when the ranges are disjoint.
            Assert.Equal(new DateRange(Day.AddHours(11), Day.AddHours(12)), morning.Smallest(noon));
            Assert.Null(morning.Smallest(night));
            // Join widens morning in place to 6–14 and returns true; the later Includes check at
            // 13:00 depends on that change, and a second Join with night is refused because 14–20
            // still separates them.
            Assert.True(morning.Join(noon));
            Assert.Equal(new DateRange(Day.AddHours(6), Day.AddHours(14)), morning);
            Assert.True(morning.Includes(Day.AddHours(13)));
            Assert.False(morning.Join(night));
        }

        [Fact]
        public void GapsThatOverlapAreJoined()
        {
            // Gaps 1–2 and 1.5–3 overlap and merge into 1–3, and the duration form adds 5–6,
            // leaving two periods; only 5–6 falls in the 4–8 scope.
            Gaps gaps = new Gaps("Flow", TimeSpan.FromMinutes(15), new LoggingFunctionType());
            gaps.AddGap(Day.AddHours(1), Day.AddHours(2));
            gaps.AddGap(Day.AddHours(1.5), Day.AddHours(3));
            gaps.AddGap(Day.AddHours(5), TimeSpan.FromHours(1));

            Assert.Equal(2, gaps.GapPeriods.Count);
            Assert.Contains(new DateRange(Day.AddHours(1), Day.AddHours(3)), gaps.GapPeriods);
            Assert.Single(gaps.GetGapsInScope(new DateRange(Day.AddHours(4), Day.AddHours(8))).GapPeriods);
        }

        [Fact]
        public void DaysMaskReadsAndWritesItsMask()
        {
            DaysMask mask = new DaysMask();
            // The mask reads from Monday, so "1010001" sets Monday (index 0), Wednesday (index 2)
            // and Sunday (index 6), and writing it back gives the same text.
            mask.Mask = "1010001";

            Assert.True(mask.Monday);
            Assert.False(mask.Tuesday);
            Assert.True(mask.Wednesday);
            Assert.True(mask.Sunday);
            Assert.Equal("1010001", mask.Mask);
        }

        [Fact]
        public void ObjectsUnderASiteBelongToIt()
        {
            PWObject root = PWObject.Create(ObjectType.Root, "All", null);
            PWObject group = PWObject.Create(ObjectType.Group, "North", root);
            PWObject site = PWObject.Create(ObjectType.Site, "Reservoir", group);
            PWObject flow = PWObject.Create(ObjectType.LoggedData, "Flow", site);
            PWObject setup = PWObject.Create(ObjectType.SetupData, "Setup", site);
            PWObject events = PWObject.Create(ObjectType.EventData, "Events", site);

            // Data objects under a site, and the site itself, resolve to that site; a group above
            // any site resolves to null.
            Assert.Same(site, flow.GetAssociatedSite());
            Assert.Same(site, setup.GetAssociatedSite());
            Assert.Same(site, events.GetAssociatedSite());
            Assert.Same(site, site.GetAssociatedSite());
            Assert.Null(group.GetAssociatedSite());
            // LongName joins the site and object names with " - ".
            Assert.Equal("Reservoir - Flow", flow.LongName);
            // The expected order, Events, Flow, Setup, differs from the order the children were
            // created in.
            Assert.Equal(new object[] { events, flow, setup }, site.Children.ToArray());
        }

        [Fact]
        public void TreesWithLeavesAreSearched()
        {
            PWObject root = PWObject.Create(ObjectType.Root, "All", null);
            PWObject north = PWObject.Create(ObjectType.Group, "North", root);
            PWObject south = PWObject.Create(ObjectType.Group, "South", root);
            PWObject reservoir = PWObject.Create(ObjectType.Site, "Reservoir", north);
            PWObject.Create(ObjectType.LoggedData, "Flow", reservoir);
            PWObject pump = PWObject.Create(ObjectType.Site, "Pump", south);
            Assert.True(root.ChildExists(pump));
            reservoir.SetCoordinates(new ValmebexPoint(2, 10));
            pump.SetCoordinates(new ValmebexPoint(4, 20));

            // The two sites are found through different groups and are returned in tree order,
            // north before south.
            Assert.Equal(new[] { reservoir, pump }, root.GetLoggers());
            Assert.Equal(new[] { north, south }, root.Select(o => o.DataObjectType == ObjectType.Group, false));
            Assert.Same(reservoir, north.SelectChild(o => o.Name == "Reservoir"));
            // With sites at (2, 10) and (4, 20), the centre is (3, 15), halfway between them on
            // each axis.
            ValmebexPoint centre = root.GetMapCentre();
            Assert.Equal(3, centre.m_x);
            Assert.Equal(15, centre.m_y);

            // Remote objects are built with their parent and must show up in that parent's
            // Children just as local ones do.
            RemotePWObject group = new RemotePWObject(null, ObjectType.Group, "East", null, null);
            RemotePWObject site = new RemotePWObject(null, ObjectType.Site, "Tower", group, null);
            RemotePWObject channel = new RemotePWObject(null, ObjectType.LoggedData, "Level", site, null);
            Assert.Equal(new object[] { site }, group.Children.ToArray());
            Assert.Equal(new object[] { channel }, site.Children.ToArray());
        }

        [Fact]
        public void ObjectsMoveToTheirNewParent()
        {
            PWObject root = PWObject.Create(ObjectType.Root, "All", null);
            PWObject site = PWObject.Create(ObjectType.Site, "Reservoir", root);
            PWObject level = PWObject.Create(ObjectType.LoggedData, "Level", null);

            // Setting Parent both records the parent and adds the object to its children; moving
            // it to another site must also remove it from the first.
            level.Parent = site;
            Assert.Same(site, level.Parent);
            Assert.Equal(new object[] { level }, site.Children.ToArray());

            PWObject tower = PWObject.Create(ObjectType.Site, "Tower", null);
            level.Parent = tower;
            Assert.Empty(site.Children);
            Assert.Equal(new object[] { level }, tower.Children.ToArray());
        }

        [Fact]
        public void NodesAreCreatedUnderTheirParents()
        {
            // Only the group is created expanded; each Create call links the new node under the
            // given parent.
            GroupNode group = GroupNode.Create("North", null, true);
            SubGroupNode area = SubGroupNode.Create("Hill", group, false);
            SiteNode site = SiteNode.Create("Reservoir", area, false, new System.IO.FileInfo("reservoir.xml"));
            EventNode events = EventNode.Create("Events", site, false, null);

            Assert.True(group.IsExpanded);
            Assert.True(group.ChildExists(area));
            Assert.True(area.ChildExists(site));
            Assert.True(site.ChildExists(events));
            Assert.Same(site, events.Parent);
            Assert.Equal(BaseNode.NodeType.Site, site.Type);
            Assert.Equal("reservoir.xml", site.FileLocation.Name);
        }

        [Fact]
        public void TreeNodesSortByObjectTypeThenName()
        {
            PWObject root = PWObject.Create(ObjectType.Root, "All", null);
            TreeNode[] nodes =
            {
                new TreeNode { Tag = PWObject.Create(ObjectType.Site, "B", root) },
                new TreeNode { Tag = PWObject.Create(ObjectType.Group, "Z", root) },
                new TreeNode { Tag = PWObject.Create(ObjectType.Site, "A", root) },
                new TreeNode("Folder"),
            };
            // The sorter orders by object type before name, so group Z comes ahead of sites A and
            // B.
            Array.Sort(nodes, new PWObjectNodeSorter());

            // A node without an object, such as a folder, comes first
            Assert.Equal(new[] { "Folder", "Z", "A", "B" }, Array.ConvertAll(nodes, n => n.Tag == null ? n.Text : ((PWObject)n.Tag).Name));
            Assert.Equal(0, new PWObjectNodeSorter().Compare(nodes[0], nodes[0]));
        }

        [Fact]
        public void FileInformationReadsSizesOver4GiB()
        {
            // The test writes into the array the conversion returns and expects FileSize to see
            // it, so it relies on that array being the record's own buffer.
            FileInformation info = new FileInformation();
            byte[] data = info;
            BitConverter.GetBytes(1u).CopyTo(data, 28);
            BitConverter.GetBytes(5u).CopyTo(data, 32);

            // The value at offset 28 is taken as the high 32 bits and the one at 32 as the low
            // bits: 1 and 5 give 0x1_0000_0005, a size past 4 GiB.
            Assert.Equal(0x100000005L, info.FileSize);
        }
    }
}
