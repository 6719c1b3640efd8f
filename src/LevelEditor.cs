/*
 * Turns mouse, wheel, clipboard and file commands into edits of one Level, and keeps the selected
 * objects plus drag and move state between calls. A press decides from the current tool what a
 * gesture means: place an object, pick one, start a drag-select or zoom. Drag events then move
 * objects, pan, or grow the drag rectangle while summing the offset so a move can be cancelled.
 * Release commits the drag-select, and draw paints teleporter links, selection boxes and the drag
 * rectangle from the same fields. Every selection change ends in SelectionChanged, which points
 * the property grid at the objects or the level.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Xml;
using System.Windows.Forms;
using Buildistic.R_Tree;

namespace Buildistic
{
    public class LevelEditor
    {
        /////////////
        // FIELDS
        /////////////

        // Level
        private Level theLevel;

        // Multiple level objects can be selected
        private List<LevelObjects.LevelObject> selectedObjs;

        // Used to track object movement operation
        private float move_x, move_y;

        // Start and current mouse locations for drag selections
        private float select_x, select_y, cur_x, cur_y;
        /// <summary>
        /// True only from a left press on empty space with the select/move tool until the matching
        /// release; while set, drags update cur_x/cur_y instead of moving objects.
        /// </summary>
        private bool isDrag;

        // The pan cursor, made once from its resource and reused
        private Cursor panCursor;


        /////////////
        // CONSTRUCTION
        /////////////

        public LevelEditor()
        {
            // Instantiate singleton currentToolHandler
            Global.toolGroup = new ToolGroup(); // Must do this first
            Global.levelEditor = this;

            // Instantiate Level
            this.theLevel = new Level();

            // Instantiate
            selectedObjs = new List<LevelObjects.LevelObject>();

            // Keeps the canvas cursor in step whenever the tool group reports a new tool.
            Global.toolGroup.OnToolChanged += new OnToolChangedDelegate(toolGroup_OnToolChanged);
            // The selection is empty here, so this puts the new level into the property grid;
            // Global.propertyGrid must therefore be assigned before the editor is constructed.
            this.SelectionChanged();
        }
        /// <summary>
        /// Chooses the property grid target from the selection count: one object, several objects
        /// as an array, or the level itself when none are selected.
        /// </summary>
        protected void SelectionChanged()
        {
            // If single object selected, set it into property grid
            if (selectedObjs.Count == 1)
            {
                Global.propertyGrid.SelectedObject = selectedObjs[0];
            }

            // Update property grid with stuff
            else if (selectedObjs.Count > 1)
            {
                Global.propertyGrid.SelectedObjects = selectedObjs.ToArray();
            }

            // Else nothing selected, show level properties
            else
            {
               Global.propertyGrid.SelectedObject = theLevel;
            }
        }

        /////////////
        // MOUSE PRESS
        /////////////

        public void MousePress(MouseEventArgs e)
        {
            // Get world coordinates
            float worldX = Global.canvas.screenToWorldX(e.X);
            // World coordinates are worked out up front for the placement and hit-test branches;
            // zoom below uses the raw screen position instead.
            float worldY = Global.canvas.screenToWorldY(e.Y);
       
            if (e.Button == MouseButtons.Left)
            {
                // Each left press starts out as a non-drag, so a drag state left over from an
                // earlier gesture cannot carry into this one.
                isDrag = false;
                // Object tool: builds an object of the type chosen in the objects strip, with a
                // name from the level, centred on the clicked world point.
                if (Global.toolGroup.selected == ToolEnum.OBJECT) // Place objects
                {
                    // Create new object (based on tool choice) with default name
                    LevelObjects.LevelObject obj = LevelObjects.ObjectFactory.Create(Global.objectsStrip.selected,
                        theLevel.nameNewObject(Global.objectsStrip.selected), new PointF(worldX, worldY));

                    // Add object to level
                    theLevel.addObject(obj);
                    // Refresh repaints at once, rather than queuing a repaint as Invalidate does.
                    Global.canvas.Refresh();

                    Global.Status = "Created new " + obj.Type + "  '" + obj.Name + "'";

                    // Unless shift key pressed, keep it selected
                    if (Global.canvas.shiftPressed == false)
                    {
                        // The new object becomes the only selection, so the following drag moves
                        // it and the release deselects it; with shift held the selection is left
                        // as it was.
                        selectedObjs.Clear();
                        selectedObjs.Add(obj);
                    }
                }

                else if (Global.toolGroup.selected == ToolEnum.SELECT_AND_MOVE) // Select / move / add to selection
                {
                    // Look for object near this location
                    Rect r = new Rect(worldX, worldX, worldY, worldY);
                    // The rectangle has zero width and height at the click point, so the query
                    // works as a point hit test. As in the drag rectangle below, the x values come
                    // first, then the y values.
                    List<R_Tree.RElement> found = theLevel.findObjects(r);

                    // Find one with highest 'height'
                    LevelObjects.LevelObject foundObj = null;
                    // When objects overlap, the one with the greatest height wins, and ties keep
                    // the earliest one found; for heights 1, 3, 3 the first object of height 3 is
                    // picked.
                    if (found.Count > 0)
                    {
                        foundObj = (LevelObjects.LevelObject)found[0];
                        foreach (R_Tree.RElement fel in found)
                        {
                            LevelObjects.LevelObject fo = (LevelObjects.LevelObject)fel;
                            if (fo.height > foundObj.height)
                            {
                                foundObj = fo;
                            }
                        }
                    }

                    // If clicking an already selected object, keep the selection
                    bool resetDrag = true;
                    // Clicking an object that is already selected keeps the whole selection, even
                    // without shift, so a group can be dragged together.
                    if (found.Count > 0 && selectedObjs.Contains(foundObj))
                    {
                        resetDrag = false;
                    }

                    // If shift not pressed, clear previous selection
                    if (Global.canvas.shiftPressed == false && resetDrag)
                    {
                        selectedObjs.Clear();
                        Global.canvas.Invalidate();
                    }

                    // Add found object
                    if (found.Count > 0)
                    {
                        // The Contains check keeps the list free of duplicates when shift-clicking
                        // an object twice.
                        if (selectedObjs.Contains(foundObj) == false)
                        {
                            // New object selected
                            selectedObjs.Add(foundObj);
                            Global.canvas.Invalidate();
                        }

                        Global.Status = "Selected " + selectedObjs.Count + " objects";
                    }
                    else
                    {
                        // Start drag-select
                        isDrag = true;
                        // Start and current corners begin equal, and draw hides the rectangle
                        // until both x and y differ from the start.
                        select_x = worldX;
                        select_y = worldY;
                        cur_x = worldX;
                        cur_y = worldY;

                        Global.Status = "Drag to select multiple objects";
                    }

                    // Update property grid
                    this.SelectionChanged();

                    // Reset move operation
                    move_x = 0; move_y = 0;
                }
                else if (Global.toolGroup.selected == ToolEnum.ZOOM)
                {
                    // Zoom is centred on the screen position of the click, not on the world
                    // position.
                    Global.canvas.zoomIn(e.X, e.Y);
                }
            }
            else if (e.Button == MouseButtons.Right)
            {
                 if (Global.toolGroup.selected == ToolEnum.OBJECT) // Delete / cancel placement
                {
                    // If putting down an object, kill it
                    if ((selectedObjs.Count == 1) && (Global.canvas.mouseButtons[0]))
                    {
                        theLevel.deleteObject(selectedObjs[0]);
                        selectedObjs.Clear();

                        Global.Status = "Object creation cancelled";
                    }
                    else
                    {
                        // Switch to select / move mode
                        selectedObjs.Clear();
                        Global.toolGroup.SelectTool(ToolEnum.SELECT_AND_MOVE);
                        Global.Status = "Switched to select / move mode";
                    }

                    this.SelectionChanged();
                    Global.canvas.Invalidate();
                }
                 else if (Global.toolGroup.selected == ToolEnum.SELECT_AND_MOVE) // Cancel move / switch mode
                 {
                     // If putting down an object, move it back to original pos
                     if (Global.canvas.mouseButtons[0])
                     {
 	                    // Every drag delta since the press was summed into move_x/move_y, so
 	                    // subtracting them restores the start. For example, drags of (+5,0) and
 	                    // (+3,2) give (8,2), and each object moves back by that amount.
 	                    if ((selectedObjs.Count > 0) && (isDrag == false))
                        {
                            // Move objects back
                            foreach (LevelObjects.LevelObject obj in selectedObjs)
                            {
                                obj.Location = new PointF(obj.Location.X - move_x, obj.Location.Y - move_y);  
                            }

                            // Redraw
                            Global.canvas.Invalidate();

                            Global.Status = "Move operation cancelled";

                            // Deselect all
                            selectedObjs.Clear();
                            // A cancelled move also drops the selection, and the property grid
                            // returns to showing the level.
                            this.SelectionChanged();

                            // Reset move operation
                            move_x = 0; move_y = 0;
                        }
                     }
                     else
                     {
                         // Switch to ObjectCreate and deselect last object
                         Global.toolGroup.SelectTool(ToolEnum.OBJECT);
                         // Right-click without mouseButtons[0] set switches back to placement and
                         // empties the selection.
                         selectedObjs.Clear();
                         Global.canvas.Invalidate();
                         this.SelectionChanged();
                         Global.Status = "Switched to object placement mode";
                     }
                 }
                 else if (Global.toolGroup.selected == ToolEnum.ZOOM)
                 {
                     // Right-click with the zoom tool zooms out around the same screen point that
                     // a left click would zoom in on.
                     Global.canvas.zoomOut(e.X, e.Y);
                 }
            }
            else if (e.Button == MouseButtons.Middle)
            {
                // The middle button only swaps the cursor here; the panning itself happens in
                // MouseDrag.
                UpdateCursor(Global.toolGroup.selected);
            }
        }

        /////////////
        // MOUSE DRAG
        /////////////

        public void MouseDrag(MouseEventArgs e, float deltaX, float deltaY)
        {
            // Get world coordinates
            float worldX = Global.canvas.screenToWorldX(e.X);
            // deltaX/deltaY are added straight onto object locations and passed to panView; the
            // world point is only used to track the drag corner.
            float worldY = Global.canvas.screenToWorldY(e.Y);

            if (e.Button == MouseButtons.Left)
            {
                // With exactly one object selected, the object tool lets the object just created
                // in MousePress follow the mouse until release.
                if ((Global.toolGroup.selected == ToolEnum.OBJECT) && (selectedObjs.Count == 1))
                {
                    // Move only
                    foreach (LevelObjects.LevelObject obj in selectedObjs)
                    {
                        PointF loc = obj.Location;
                        obj.Location = new PointF(loc.X + deltaX, loc.Y + deltaY);  
                    }

                    // Redraw
                    Global.canvas.Invalidate();
                }
                else if (Global.toolGroup.selected == ToolEnum.PAN)
                {
                    Global.canvas.panView(deltaX, deltaY);
                    Global.canvas.Invalidate();
                }
                else if (Global.toolGroup.selected == ToolEnum.SELECT_AND_MOVE)
                {
                    // Objects move only on a real move, not during a rubber-band selection.
                    if ((selectedObjs.Count > 0) && (isDrag == false))
                    {
                        // Move objects
                        foreach (LevelObjects.LevelObject obj in selectedObjs)
                        {
                            PointF loc = obj.Location;
                            obj.Location = new PointF(loc.X + deltaX, loc.Y + deltaY);  
                        }

                        // Redraw
                        Global.canvas.Invalidate();

                        // Update mouse cursor icon
                        UpdateCursor(Global.toolGroup.selected);
                    
                        Global.Status = "Moving " + selectedObjs.Count + " objects";

                        if (selectedObjs.Count == 1)
                        {
                            // A single selected object is being shown in the grid, so refreshing
                            // it updates its location fields live during the move.
                            Global.propertyGrid.Refresh();
                        }
                    }
                    else if (isDrag)
                    {
                        // Update current drag location
                        cur_x = worldX;
                        // Only the moving corner changes; select_x/select_y stay where the press
                        // happened.
                        cur_y = worldY;

                        // Redraw
                        Global.canvas.Invalidate();
                    }

                    // Update total amount moved
                    move_x += deltaX;
                    // The offset builds up on every select/move drag, but the cancel path in
                    // MousePress reads it only when isDrag is false.
                    move_y += deltaY;
                }
                else if (Global.toolGroup.selected == ToolEnum.ZOOM)
                {
                }
            }
            else if (e.Button == MouseButtons.Right)
            {
                if (Global.toolGroup.selected == ToolEnum.ZOOM)
                {
                }
            }
            else if (e.Button == MouseButtons.Middle)
            {
                // The middle button pans whatever tool is active.
                Global.canvas.panView(deltaX, deltaY);
                Global.canvas.Invalidate();
            }
        }


        /////////////
        // MOUSE RELEASE
        /////////////

        public void MouseRelease(MouseEventArgs e)
        {
            // Get world coordinates
            float worldX = Global.canvas.screenToWorldX(e.X);
            float worldY = Global.canvas.screenToWorldY(e.Y);

            if (e.Button == MouseButtons.Left)
            {
                if (Global.toolGroup.selected == ToolEnum.OBJECT)
                {
                    // If just placed, since object was first selected when created, need to deselect now
                    if (selectedObjs.Count == 1)
                    {
                        // Placement selected the new object on press, so release empties the
                        // selection, leaving the object in the level unselected.
                        selectedObjs.Clear();

                        // Redraw
                        Global.canvas.Invalidate();
                        this.SelectionChanged();
                    }
                }
                else if (Global.toolGroup.selected == ToolEnum.SELECT_AND_MOVE)
                {
                    // The release counts as a plain click when no drag was active, or when x or y
                    // equals the start, giving a zero-width or zero-height box. For example, press
                    // at (10,10) and release at (10,25) with objects selected only updates the
                    // status.
                    if ((selectedObjs.Count > 0) && ((isDrag == false) || (worldX == select_x) || (worldY == select_y)))
                    {
                        // Update selection
                        Global.Status = "Selected " + selectedObjs.Count + " objects";

                        // Reset drag
                        isDrag = false;
                    }
                    else if (isDrag)
                    {
                        // Find objects within the drag rectangle
                        Rect r = new Rect(select_x, worldX, select_y, worldY); 
                        // Uses the same corners and query as the violet preview in draw, so what
                        // was highlighted is what gets added.
                        List<R_Tree.RElement> found = theLevel.findObjects(r);
                        // Nothing found leaves the existing selection alone and only reports it.
                        if (found.Count == 0)
                        {
                            if (selectedObjs.Count == 0)
                            {
                                Global.Status = "No objects selected";
                            }
                            else
                            {
                                Global.Status = "Selected " + selectedObjs.Count + " objects (0 new)";
                            }
                        }
                        else
                        {
                            // Add all these to selection
                            int nNew = 0;
                            // Only objects not already selected are added and counted; for
                            // example, 3 found with 1 already selected gives nNew = 2.
                            foreach (R_Tree.RElement el in found)
                            {
                                if (selectedObjs.Contains((LevelObjects.LevelObject)el) == false)
                                {
                                    selectedObjs.Add((LevelObjects.LevelObject)el);
                                    nNew++;
                                }
                            }
                            this.SelectionChanged();
                            
                            Global.Status = "Selected " + selectedObjs.Count + " objects (" + nNew + " new)";
                        }

                        // Reset drag
                        isDrag = false;
                    }

                    // Redraw
                    Global.canvas.Invalidate();
                    // Runs for every select/move release, so the grid shows final positions after
                    // a move.
                    Global.propertyGrid.Refresh();
                }
            }

            // Update mouse cursor icon
            UpdateCursor(Global.toolGroup.selected);
        }

        /// <summary>
        /// Wheel zoom centres on the canvas's stored mouse location; a zero delta changes nothing
        /// but still repaints.
        /// </summary>
        public void MouseWheel(MouseEventArgs e)
        {
            if (e.Delta > 0)
            {
                Global.canvas.zoomIn(Global.canvas.mouseLoc.X, 
                                        Global.canvas.mouseLoc.Y);
            }
            else if (e.Delta < 0)
            {
                Global.canvas.zoomOut(Global.canvas.mouseLoc.X, 
                                        Global.canvas.mouseLoc.Y);
            }

            Global.canvas.Invalidate();
        }


        // \brief This function is called when the display needs redrawing
        public void draw(Graphics gfx, Rect view)
        {
            // Nothing is drawn, not even the selection, while no level is loaded.
            if (this.theLevel != null)
            {
                // If teleporters selected, draw lines to exists
                foreach(LevelObjects.LevelObject obj in selectedObjs)
                {
                    // Uses an exact type test, so subclasses of TeleportEntrance get no link
                    // lines.
                    if (obj.GetType() == typeof(LevelObjects.TeleportEntrance))
                    {
                        LevelObjects.TeleportEntrance te = (LevelObjects.TeleportEntrance)obj;
                        
                        foreach (ExitLocator exLoc in te.Exits)
                        {
                            bool noExit = false;
                            // Exits are matched by name, so every object sharing that name is
                            // checked.
                            List<LevelObjects.LevelObject> foundExits = theLevel.findObjectsByName(exLoc.Name);
                            Pen p = new Pen(Color.LightGray, 3);
                            // Draws a gray line to each match that is a TeleportExit; any match of
                            // another type, or no match at all, flags the entrance for a red ring.
                            if (foundExits.Count > 0)
                            {
                                foreach (LevelObjects.LevelObject foundObj in foundExits)
                                {
                                    if (foundObj.GetType() == typeof(LevelObjects.TeleportExit))
                                    {
                                        gfx.DrawLine(p, obj.Location.X, obj.Location.Y, foundObj.Location.X, foundObj.Location.Y);
                                    }
                                    else
                                    {
                                        noExit = true; // They found something, but not an exit
                                    }
                                }
                            }
                            else
                            {
                                noExit = true;
                            }
                            // The pen is created and disposed once per exit locator.
                            p.Dispose();

                            // Flash teleporter ring
                            if (noExit)
                            {
                                Pen fp = new Pen(Color.Red, 2);
                                // The ring sits 2 units outside the object's rectangle on every
                                // side, and is drawn once for each locator with a missing exit.
                                gfx.DrawEllipse(fp, (float)obj.rect.left-2, (float)obj.rect.top-2, (float)obj.rect.width()+4, (float)obj.rect.height()+4);
                                fp.Dispose();
                            }
                        }
                    }
                }

                // Draw the level under everything
                theLevel.draw(gfx, view);

                // The teleporter links above are painted before theLevel.draw, so the level is
                // drawn over them. Selection boxes are skipped while the object tool has
                // mouseButtons[0] set, that is, while a new object is being placed.
                if ((Global.toolGroup.selected != ToolEnum.OBJECT) || (Global.canvas.mouseButtons[0] == false))
                {
                    // Draw selection boxes
                    Pen p = new Pen(Color.LimeGreen, 2.0f / Global.canvas.zoomFactor);
                    foreach (LevelObjects.LevelObject obj in selectedObjs)
                    {
                        Rect rect = obj.rect;
                        gfx.DrawRectangle(p, (float)rect.left, (float)rect.top, (float)rect.width(), (float)rect.height());
                    }
                    p.Dispose();

                    // Draw drag rect
                    if ((isDrag) && (Global.toolGroup.selected == ToolEnum.SELECT_AND_MOVE) && 
                        (Global.canvas.mouseButtons[0]) && (cur_x != select_x) && (cur_y != select_y))
                    {
                        Rect r = new Rect(select_x, cur_x, select_y, cur_y);
                        List<R_Tree.RElement> found = theLevel.findObjects(r);
                        p = new Pen(Color.Violet,1.0f / Global.canvas.zoomFactor);
                        foreach (R_Tree.RElement el in found)
                        {
                            // Objects the box would newly add are outlined in violet; ones already
                            // selected keep only their green box.
                            if (selectedObjs.Contains((LevelObjects.LevelObject)el) == false)
                            {
                                Rect rect = ((LevelObjects.LevelObject)el).rect;
                                gfx.DrawRectangle(p, (float)rect.left, (float)rect.top, (float)rect.width(), (float)rect.height());
                            }
                        }
                        p.Dispose();
                        
                        // Draw drag rectangle
                        Pen dp = new Pen(Color.Crimson,1.0f / Global.canvas.zoomFactor);
                        gfx.DrawRectangle(dp, (float)r.left, (float)r.top, (float)r.width(), (float)r.height());
                        dp.Dispose();
                    }
                }
            }
        }
        
        /////////////
        // PRIVATE METHODS
        /////////////
        private void UpdateCursor(ToolEnum curTool)
        {
            // Checks run in priority order: no level, then panning (mouseButtons[2] or the pan
            // tool), then select/move, then object, and finally the default for the zoom tool.
            if (this.theLevel == null)
            {
                // No level loaded
                Global.canvas.Cursor = Cursors.Default;
            }
            else if ((Global.canvas.mouseButtons[2]) || (Global.toolGroup.selected == ToolEnum.PAN))
            {
                // The pan cursor is built from the resource bytes on first use and cached in
                // panCursor after that.
                if (panCursor == null)
                {
                    MemoryStream stm = new MemoryStream(Properties.Resources.PanCursor);
                    panCursor = new Cursor(stm);
                }
                Global.canvas.Cursor = panCursor;
            }
            else if (Global.toolGroup.selected == ToolEnum.SELECT_AND_MOVE)
            {
                // Shows SizeAll while mouseButtons[0] is set and an arrow otherwise.
                if (Global.canvas.mouseButtons[0])
                    Global.canvas.Cursor = Cursors.SizeAll;
                else
                    Global.canvas.Cursor = Cursors.Arrow;
            }
            else if (Global.toolGroup.selected == ToolEnum.OBJECT)
            {
                Global.canvas.Cursor = Cursors.Cross;
            }
            else
            {
                Global.canvas.Cursor = Cursors.Default;
            }
        }

        

        /////////////
        // CURRENT TOOL SELECT EVENT 
        /////////////

        private void toolGroup_OnToolChanged(ToolEnum curTool)
        {
            // Update mouse cursor icon
            this.UpdateCursor(curTool);
        }


        /////////////
        // LOAD / SAVE
        /////////////

        public bool loadLevel(string levelFile)
        {
            // Any exception from the load is shown in the status bar and a message box, and the
            // method returns false. The selection and tool resets before the load stay in effect
            // even then.
            try
            {
                // Reset
                selectedObjs.Clear();
                Global.toolGroup.SelectTool(ToolEnum.SELECT_AND_MOVE);

                Global.canvas.centerView();

                // Make sure we've got a level open
                if (theLevel == null)
                {
                    // Recreates a level only if none exists; otherwise the file is loaded into the
                    // current Level object.
                    theLevel = new Level();
                }

                theLevel.loadFromFile(levelFile);

                // Redraw
                Global.canvas.Refresh();

                // Update GUI
                this.SelectionChanged();

                // Status bar
                Global.Status = "Loaded level from '" + levelFile + "'";

            }
            catch (System.Exception e)
            {
                Global.Status = "FAILED to load '" + levelFile + "': " + e.Message;
                MessageBox.Show("FAILED to load '" + levelFile + "': " + e.Message, "Buildistic");

                return false;
            }

            // Reached only when every step above finished without throwing.
            return true;
        }

        /// <summary>
        /// There is no try/catch here, so exceptions from saveToFile reach the caller.
        /// </summary>
        public void saveLevel(string levelFile)
        {
            // Check if it already exists; if so, confirm overwrite
            if (File.Exists(levelFile))
            {
                // Cancel in the overwrite dialog returns without writing anything.
                if (MessageBox.Show("Level file '" + levelFile + "' already exists! Are you sure you want to overwrite it?",
                    "Overwrite?", MessageBoxButtons.OKCancel) == DialogResult.Cancel)
                    return;
            }

            if (theLevel != null)
            {
                // If so, save it
                theLevel.saveToFile(levelFile);
                Global.Status = "Level saved to '" + levelFile + "'";
            }
        }


        /// <summary>
        /// Errors are reported in the status bar and a message box instead of being thrown.
        /// </summary>
        public void addTrack(string trackFile)
        {
            try
            {
                // Create track and add it
                TrackAttributes attrib;
                // The same file serves as both collision and render model.
                attrib.collision_model = trackFile;
                // The track is named after the file name without its extension, so
                // "tracks/oval.obj" becomes "oval"; it is placed at the origin.
                attrib.name = Path.GetFileNameWithoutExtension(trackFile);
                attrib.render_model = trackFile;
                attrib.x = 0;
                attrib.y = 0;
                Track track = new Track(attrib);
                theLevel.addTrack(track);

                // Redraw
                Global.canvas.Refresh();

                Global.Status = "Added track from '" + trackFile + "'";

            }
            catch (System.Exception e)
            {
                Global.Status = "FAILED to load '" + trackFile + "': " + e.Message;
                MessageBox.Show("FAILED to load '" + trackFile + "': " + e.Message, "Buildistic");
            }
        }
        public void deleteSelected()
        {
            // The count is taken before the list is cleared, for the status message.
            int n = selectedObjs.Count;
            foreach (LevelObjects.LevelObject obj in selectedObjs)
            {
                theLevel.deleteObject(obj);
            }
            selectedObjs.Clear();
            this.SelectionChanged();
            Global.canvas.Invalidate();

            if (n > 0)
            {
                Global.Status = "Deleted " + n + " objects";
            }
            else
            {
                Global.Status = "No objects selected to delete";
            }
        }
        /// <summary>
        /// Replaces the level outright, empties the selection and switches to the pan tool.
        /// </summary>
        public void newLevel()
        {
            this.theLevel = new Level();
            this.selectedObjs.Clear();
            Global.toolGroup.SelectTool(ToolEnum.PAN);
            Global.canvas.centerView();
            Global.canvas.Refresh();

            // Update GUI
            this.SelectionChanged();

            Global.Status = "New level";
        }
        /// <summary>
        /// Puts the selected objects on the clipboard as XML text: an Objects root with one child
        /// written by each object's WriteXML.
        /// </summary>
        public void copyToClipboard()
        {
            if (selectedObjs.Count == 0)
            {
                Global.Status = "No objects selected";
            }
            else
            {
                XmlDocument doc = new XmlDocument();
                XmlElement objs = doc.CreateElement("Objects");
                doc.AppendChild(objs);

                // Write all objects, each class will know what to write
                foreach(LevelObjects.LevelObject obj in selectedObjs)
                {
                    obj.WriteXML(objs);
                }

                // Store into clipboard
                Clipboard.SetText(doc.InnerXml);

                Global.Status = "Copied " + selectedObjs.Count + " object(s) to the clipboard";
            }
        }
        /// <summary>
        /// The selection is cleared first, so nothing is left selected even when the paste fails.
        /// </summary>
        public void pasteFromClipboard()
        {
            // Clear selection
            selectedObjs.Clear();
            this.SelectionChanged();

            // Check if anything there
            if (Clipboard.ContainsText() == false)
            {
                Global.Status = "Nothing to paste from clipboard";
            }
            else
            {
                XmlDocument doc = new XmlDocument();
                // With no resolver, external resources referenced by the pasted XML are not
                // fetched.
                doc.XmlResolver = null;
                try
                {
                    doc.LoadXml(Clipboard.GetText());
                }
                catch (System.Xml.XmlException)
                {
                    Global.Status = "Invalid data on clipboard";
                    return;
                }

                // Parse objects
                List<LevelObjects.LevelObject> foundObjects = new List<LevelObjects.LevelObject>();
                PointF totalLoc = new PointF(); // Keep track of total locations, center new objects around mouse later

                // The document's root must be an element named Objects, matching what
                // copyToClipboard writes.
                XmlElement objs = (XmlElement)doc.SelectSingleNode("Objects");
                if (objs == null)
                {
                    Global.Status = "No object data found on clipboard";
                    return;
                }

                int nBad = 0;
                // Each child element goes to the factory; elements it returns null for are skipped
                // and counted in nBad.
                foreach (XmlNode node in objs.SelectNodes("*"))
                {
                    LevelObjects.LevelObject obj = LevelObjects.ObjectFactory.Create((XmlElement)node);
                    if (obj != null)
                    {
                        // totalLoc ends up as the sum of all pasted locations; the first object
                        // sets it directly.
                        if (foundObjects.Count == 0)
                        {
                            totalLoc = obj.Location;
                        }
                        else
                        {
                            totalLoc = new PointF(totalLoc.X + obj.Location.X, totalLoc.Y + obj.Location.Y);
                        }

                        foundObjects.Add(obj);
                    }
                    else
                    {
                        nBad++;
                    }
                }

                if (foundObjects.Count == 0)
                {
                    Global.Status = "No objects to paste";
                    return;
                }
                
                // Adjust locations to be centered around mouse, and add to level
                PointF mouseLoc = Global.canvas.mouseLoc;
                // The offset is the mouse's world point minus the centroid. For example, objects
                // at (0,0) and (10,4) sum to (10,4), giving a centroid of (5,2). With the mouse at
                // world (100,50) the offset is (95,48), so they land at (95,48) and (105,52).
                totalLoc.X = Global.canvas.screenToWorldX(mouseLoc.X) - totalLoc.X/foundObjects.Count;
                totalLoc.Y = Global.canvas.screenToWorldY(mouseLoc.Y) - totalLoc.Y/foundObjects.Count;

                foreach (LevelObjects.LevelObject obj in foundObjects)
                {
                    obj.Location = new PointF(obj.Location.X + totalLoc.X, obj.Location.Y + totalLoc.Y);
                    theLevel.addObject(obj);
                }

                // Select these new objects
                selectedObjs = foundObjects;
                this.SelectionChanged();

                Global.canvas.Invalidate();

                Global.Status = "Pasted " + foundObjects.Count + " object(s) from clipboard";
            }
        }
    }
}
