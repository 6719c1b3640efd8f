using System;
using System.Collections.Generic;
using System.Xml;
using System.Drawing;
using Buildistic.R_Tree;
using System.ComponentModel;
using System.Globalization;

namespace Buildistic.LevelObjects
{
    /// <summary>
    /// Abstract base for objects displayed in the editor or game
    /// </summary>
    public abstract class LevelObject : RElement
    {
        /// <summary>
        /// Specifies where in the Z-axis the object is relative to others in the editor
        /// </summary>
        public enum HeightEnum
        {
            Z_BELOW = 0,
            Z_ABOVE = 1,
        }

        public HeightEnum height;
        protected PointF pos;
        protected string name;

        protected Image img;

        protected List<Message> messages;

        public abstract void WriteXML(XmlNode node);
        public abstract void draw(Graphics gfx);

        /// <summary>
        /// LevelObject instances must explictly belong to a Level instance
        /// so that they can notify the level when geometry-related 
        /// properties are modified
        /// </summary>
        public Level ownerLevel;

        public LevelObject(XmlElement elem, HeightEnum defaultHeight, Bitmap bmp)
        {
            name = elem.GetAttribute("name");
            img = bmp;
            messages = new List<Message>();

            // A missing attribute reads as an empty string, so TryParse fails and the default is
            // used. Numbers are parsed in the invariant culture, matching how they are written
            // back with ToString.
            if (!float.TryParse(elem.GetAttribute("x"), NumberStyles.Float, CultureInfo.InvariantCulture, out float pos_x))
                pos_x = 0.0f;
            if (!float.TryParse(elem.GetAttribute("y"), NumberStyles.Float, CultureInfo.InvariantCulture, out float pos_y))
                pos_y = 0.0f;
            pos = new PointF(pos_x, pos_y);

            // Any integer is cast to HeightEnum without a range check. Values other than 0 and 1
            // are kept and saved again unchanged, but Z_Above reports them as below.
            if (!int.TryParse(elem.GetAttribute("z-height"), out int h))
                h = (int)defaultHeight;
            this.height = (HeightEnum)h;

            //parse messages
            XmlElement elem_msgs = (XmlElement)elem.SelectSingleNode("Messages");
            // A missing Messages element leaves the list empty. This matches the writer, which
            // omits the element when there are no messages.
            if (elem_msgs != null)
            {
                XmlNodeList msgList = elem_msgs.SelectNodes("Message");
                foreach (XmlNode node in msgList)
                {
                    XmlElement msgElem = (XmlElement)node;

                    Message m = new Message();
                    m.sEvent = msgElem.GetAttribute("event");
                    m.sTargetObj = msgElem.GetAttribute("target");
                    m.sContent = msgElem.GetAttribute("content");

                    messages.Add(m);
                }
            }

            //set to a tiny rect around pos
            this.rect = new Rect(pos.X, pos.X, 
                pos.Y, pos.Y);
        }

        /// <summary>
        /// Write element attributes, and child elements for 
        /// messages attached to this object
        /// </summary>
        protected virtual void WriteXmlAttributes(XmlElement elem)
        {
            elem.SetAttribute("name", this.name);
            elem.SetAttribute("x", this.pos.X.ToString(CultureInfo.InvariantCulture));
            elem.SetAttribute("y", this.pos.Y.ToString(CultureInfo.InvariantCulture));

            elem.SetAttribute("z-height", ((int)this.height).ToString());

            //write messages
            if (messages.Count > 0)
            {
                XmlElement msgs_elem = elem.OwnerDocument.CreateElement("Messages");
                elem.AppendChild(msgs_elem);

                foreach (Message msg in messages)
                {
                    XmlElement msg_elem = elem.OwnerDocument.CreateElement("Message");
                    msg_elem.SetAttribute("event", msg.sEvent);
                    msg_elem.SetAttribute("target", msg.sTargetObj);
                    msg_elem.SetAttribute("content", msg.sContent);

                    msgs_elem.AppendChild(msg_elem);
                }
            }
        }

        #region property grid stuff for LevelEditor
        

        [DisplayName("..Type"), Description("Type of object")]
        public string Type
        {
            get
            {
                // The namespace is dropped, so "Buildistic.LevelObjects.Goal" shows as "Goal".
                string s = this.GetType().ToString();
                return s.Substring(s.LastIndexOf('.') + 1);
            }
        }

        [DisplayName(".Name"), Description("Name of this object")]
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        [Description("Location in the world"), TypeConverter(typeof(PointFConverter))]
        public virtual PointF Location
        {
            get { return pos; }
            set { pos = value; }
        }

        [Description("Is this object drawn above others in the editor?")]
        public bool Z_Above
        {
            get { return height == HeightEnum.Z_ABOVE; }
            set
            {
                if (value)
                    height = HeightEnum.Z_ABOVE;
                else
                    height = HeightEnum.Z_BELOW;
                // The canvas is redrawn because the drawing order depends on height.
                Global.canvas.Invalidate();
            }
        }

        [Description("Send messages to other objects when triggered"), Editor(typeof(MessageListEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public List<Message> Messages
        {
            get { return messages; }
            set { messages = value; }
        }
        #endregion
    }

    /// <summary>
    /// LevelObject derivation with a radius (like a ball or goal)
    /// </summary>
    public abstract class RadiusObject : LevelObject
    {
        protected float radius;

        public RadiusObject(XmlElement elem, HeightEnum defaultHeight, Bitmap bmp, float defaultRadius)
            : base(elem, defaultHeight, bmp)
        {
            if (!float.TryParse(elem.GetAttribute("radius"), NumberStyles.Float, CultureInfo.InvariantCulture, out radius))
                radius = defaultRadius;

            //this was originally set by the parent constructor
            //to be a tiny rect around pos, so we overwrite this
            //with the real rect
            base.rect = new Rect(pos.X - radius, pos.X + radius,
                pos.Y - radius, pos.Y + radius);
        }

        protected override void WriteXmlAttributes(XmlElement elem)
        {
            base.WriteXmlAttributes(elem);

            elem.SetAttribute("radius", this.radius.ToString(CultureInfo.InvariantCulture));
        }

        public override void draw(Graphics gfx)
        {
            // Drawing starts at the top edge (y + radius) with a negative height, so the image
            // covers the same box as rect but flipped vertically.
            gfx.DrawImage(this.img,
                pos.X - radius, pos.Y + radius,
                (2.0f) * radius, (-2.0f) * radius);
        }

		/// <summary>
		/// To be called in descendants' setters when changing geometry-related properties.
		/// </summary>
        protected void UpdateRect(Rect newRect)
        {
			//alert the level that geometry has changed and R-tree needs updating
            if (ownerLevel != null)
                ownerLevel.updateObject(this, newRect);

            //fallback: change rect on our own
            else
                this.rect = newRect;
        }

		#region property grid stuff for LevelEditor
        [Description("Location in the world"), TypeConverter(typeof(PointFConverter))]
        public override PointF Location
        {
            get { return pos; }
            set 
			{ 
				pos = value;
                // pos must be assigned before the rect is rebuilt, because the rect is computed
                // from it.
                UpdateRect(new Rect(pos.X-radius, pos.X+radius,
                    pos.Y-radius, pos.Y+radius));
            }
        }

        public float Radius
        {
            get { return radius; }
			set 
			{ 
				// The rect is rebuilt around the current pos, so changing the radius grows or
				// shrinks it about the centre.
				radius = value;
                UpdateRect(new Rect(pos.X - radius, pos.X + radius,
                    pos.Y - radius, pos.Y + radius));
			}
        }
        #endregion
    }

	public class Goal : RadiusObject
	{
		/// <summary>
		/// This is the share of balls as a fraction. 0.8 means 80%.
		/// </summary>
		public float quota;

		/// <summary>
		/// Build a Goal element from an XML node.
		/// <param name="elem">Goal element.</param>
		/// </summary>
		public Goal(XmlElement elem) 
			: base(elem, LevelObjects.LevelObject.HeightEnum.Z_BELOW, 
            global::Buildistic.Properties.Resources.Goal, 3.0f)
		{
			// Without a quota attribute, the goal requires 80% of balls.
			if(!float.TryParse(elem.GetAttribute("quota"), NumberStyles.Float, CultureInfo.InvariantCulture, out this.quota))
				this.quota = 0.8f;
		}
		
		/// <summary>
		/// Write out a Goal element to XML
		/// <param name="node">Parent of the element to write.</param>
		/// </summary>
		public override void  WriteXML(XmlNode node)
		{
			XmlElement elem = node.OwnerDocument.CreateElement("Goal");
			
			base.WriteXmlAttributes(elem);
			
			elem.SetAttribute("quota", this.quota.ToString(CultureInfo.InvariantCulture));
			
			node.AppendChild(elem);
		}
		
		#region property grid stuff for LevelEditor
		[Description("Percentage of balls required to win"), DisplayName("Quota")]
		public float Quota_Percent
		{
			// The editor shows a percentage while the field keeps a fraction. For example, 0.8 is
			// shown as 80, and entering 50 stores 0.5.
			get { return this.quota * 100.0f; }
			set { this.quota = value / 100.0f; }
		}
		#endregion
	}

	
}
