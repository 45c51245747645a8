using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml.Serialization;
using Microsoft.DirectX;

namespace ALRITRA
{
    /// <summary>
    /// A turnpoint of a task. It is shown in a PropertyGrid and saved with the tasks by
    /// XmlSerializer; the leg values describe the leg that ends at this point.
    /// </summary>
    [Serializable]
    public class CTaskWpt
    {
        [XmlIgnore]
        [Browsable(false)]
        public TreeNode node;
        [Category("Turnpoint")]
        public string Name { get; set; }
        [Category("Turnpoint")]
        public string ID { get; set; }
        [Category("Turnpoint")]
        public string Remark { get; set; }
        [Browsable(false)]
        public COORDINATE Position;
        /// <summary>
        /// Elevation in feet.
        /// </summary>
        [Category("Turnpoint")]
        public int elevation { get; set; }
        [Category("Turnpoint")]
        public float variation { get; set; }

        [XmlIgnore]
        [Browsable(false)]
        public Vector3 positionV3;
        [XmlIgnore]
        [Browsable(false)]
        public CTask.Gate gWaypoint;

        /// <summary>
        /// Length in metres of the leg from the previous point.
        /// </summary>
        [XmlIgnore]
        [Category("Leg")]
        public uint legDistance { get; set; }
        /// <summary>
        /// Task distance in metres from the first point.
        /// </summary>
        [XmlIgnore]
        [Category("Leg")]
        public uint distanceTask { get; set; }
        /// <summary>
        /// True course in degrees of the leg from the previous point.
        /// </summary>
        [XmlIgnore]
        [Category("Leg")]
        public double courseTrue { get; set; }

        [Browsable(false)]
        public double CourseTrueRadians
        {
            get { return courseTrue * (Math.PI / 180.0); }
        }

        [Category("Turnpoint")]
        public string Coordinates
        {
            get { return Position.ToString(); }
        }

        public CTaskWpt()
        {
        }

        public CTaskWpt(TreeNode node, string name, string id, COORDINATE position, int elevationFt, float variation, string remark, Vector3 positionV3)
        {
            this.node = node;
            Name = name;
            ID = id;
            Position = position;
            elevation = elevationFt;
            this.variation = variation;
            Remark = remark;
            this.positionV3 = positionV3;
        }

        public override string ToString()
        {
            return Name;
        }

        internal void ClearStatistics()
        {
            legDistance = 0;
            distanceTask = 0;
            courseTrue = 0.0;
        }

        /// <summary>
        /// Computes the leg from prev to this point and the distance of the task so far.
        /// </summary>
        internal void UpdateStatistics(CTaskWpt prev)
        {
            legDistance = Tools.Distance(prev.Position, Position);
            courseTrue = Tools.TrueCourse(prev.Position, Position) * (180.0 / Math.PI);
            distanceTask = prev.distanceTask + legDistance;
        }

        /// <summary>
        /// Builds the observation zone of an inner turnpoint: a cylinder of the given radius or
        /// the FAI 90 degree sector.
        /// </summary>
        internal void ComputeGate(CTask.WAYPOINTSECTOR sector, uint width, CTaskWpt prev, CTaskWpt next)
        {
            if (sector == CTask.WAYPOINTSECTOR.Cylinder)
                gWaypoint.aCylinder = Tools.ComputeCylinder(Position, width).ToArray();
            else
                gWaypoint.aCylinder = CTask.ComputeGate90(this, prev, next, width, ref gWaypoint);
        }
    }
}
