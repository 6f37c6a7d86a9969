/*
 * Keeps a 10-by-8 grid of scheme components in a flat row-major list, together with the laser
 * lines running between them and a count of how many of each component type may still be placed.
 * Placing, removing, dragging, recolouring and rotating a component first detach the lines it
 * touches and then call BuildMap. BuildMap traces lines until nothing changes, spreads colours,
 * opens and closes blocks through their keys when not in constructor mode, and finally checks
 * whether every target is lit. Several edit methods act on activeComponent, so SetActiveComponent
 * or OnDragEnter has to run first. The XML methods turn the grid and lines into serializable
 * records, and MapFromXML builds a new map back from them.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Linq;

namespace GameLogic {
    [System.Serializable]
    public class GameMap {
        #region Fields

        public static int HASH_KEY = 13;
        public static float DIAGONAL_ANGLE = 45f;
        public static float RIGHT_ANGLE = 90f;
        public static float STRAIGHT_ANGLE = 180f;
        /// <summary>
        /// Grid size: columnCount is the row width in every index computation (index = columnCount
        /// * y + x), and the two together give the 80 cells of map.
        /// </summary>
        public int linesCount = 10;
        public int columnCount = 8;

        public List<ShemeComponent> map;
        public List<LaserLineLogic> lines;
        public List<ShemeComponent> hintMap;
        public List<LaserLineLogic> hintLines;
        /// <summary>
        /// Keyed by each component's Name(). A value of -1 never changes, because placing only
        /// decrements values above 0 and removing only increments values of 0 or more, so -1 works
        /// as an unlimited stock.
        /// </summary>
        public Dictionary<string, int> availableComponentBalance;
        /// <summary>
        /// Target of SetColor, SetPrismLocked, SetMirrorNormal and the rotation methods. OnDragEnd
        /// and DisactiveAllComponent clear it. SetMirrorNormal and the rotation methods read its
        /// type without a null check, so it must be set before they are called.
        /// </summary>
        public ShemeComponent activeComponent;
        /// <summary>
        /// Set by edits only while isConstructorModeEnabled is true, except in LaserRotationMove,
        /// which sets it in every mode.
        /// </summary>
        public bool modifiedFromLastLoad = false;
        public bool isCurrentMapCompleted = false;
        public bool isConstructorModeEnabled = false;

        /// <summary>
        /// Counts the extra block-key passes inside one BuildMap call. It is reset to 0 whenever
        /// BuildMap finishes.
        /// </summary>
        int buildCounter = 0;

        #endregion

        #region Methods

        public GameMap() {
            linesCount = 10;
            columnCount = 8;

            // Unlimited types hold -1. MapFromXML later lowers the numeric caps by the number of
            // those components already on the loaded map and overwrites the mirror and prism
            // entries with saved values.
            availableComponentBalance = new Dictionary<string, int> {
                {Mirror.Name(), -1},
                {Prism.Name(), -1},
                {Laser.Name(), 30},
                {Block.Name(), -1},
                {BlockKey.Name(), 6},
                {Teleport.Name(), 2},
                {Target.Name(), 30}
            };

            map = new List<ShemeComponent> (linesCount * columnCount);

            // The constructor capacity alone creates no slots. Adding 80 nulls makes map.Count
            // equal 80, so that map[columnCount * y + x] is valid for every cell and a null means
            // an empty cell.
            for (int i = 0; i < linesCount * columnCount; i++)
                map.Add (null);

            lines = new List<LaserLineLogic> ();
            hintMap = new List<ShemeComponent> ();
            hintLines = new List<LaserLineLogic> ();
            activeComponent = null;
            buildCounter = 0;
        }

        #region Static functions

        /// <summary>
        /// Returns the clockwise angle from first to second in the range [0, 360). Vector2.Angle is
        /// unsigned (0 to 180), and the negated z of the cross product gives it a sign. Example:
        /// first (0,1), second (1,0) gives angle 90 and cross z = 0*0 - 1*1 = -1, so the sign is +1
        /// and the result is 90. Swapping the two vectors gives -90 + 360 = 270. Mathf.Sign(0) is
        /// 1, so collinear vectors return 0 or 180.
        /// </summary>
        public static float AngleInZAxis(Vector2 first, Vector2 second) {
            float angle = Vector2.Angle (first, second);
            float sign = -Vector3.Cross (first, second).z;
            angle *= Mathf.Sign (sign);
            angle += 360;
            angle %= 360;
            return angle;
        }

        /// <summary>
        /// Rounds to the nearest multiple of angleStep, with exact halves going up. Example with
        /// step 45: 100 + 22.5 = 122.5, and floor(122.5 / 45) = 2, giving 90. 112.5 + 22.5 = 135,
        /// which gives 3 and so 135.
        /// </summary>
        public static float RoundAngle(float eulerAngle, float angleStep) {
            float angle = eulerAngle + angleStep / 2;
            int stepCount = Mathf.FloorToInt (angle / angleStep);
            float result = stepCount * angleStep;
            return result;
        }

        #endregion

        #region Array functions

        #region Sheme value getters/setters

        /// <summary>
        /// Row-major lookup: (x=3, y=2) maps to 8*2 + 3 = 19. Only the flat index is bounds-checked
        /// by the list, so callers must keep 0 &lt;= x &lt; columnCount and 0 &lt;= y &lt;
        /// linesCount. For example, x=8, y=0 reaches the cell (0,1).
        /// </summary>
        public ShemeComponent GetValue(int x, int y) {
            return map [columnCount * y + x];
        }

        /// <summary>
        /// Stores the reference as given, and a null value empties the cell. Lines and balances are
        /// not touched here, which is the job of PlaceComponent and RemoveComponent.
        /// </summary>
        public void SetValue(int x, int y, ref ShemeComponent shemeValue) {
                map[columnCount * y + x] = shemeValue;
        }

        public ShemeComponent this[int x, int y] {
            get {
                return GetValue(x, y);
            }
            set {
                SetValue(x, y, ref value); 
            }
        }

        #endregion

        #endregion

        #region Info methods

        /// <summary>
        /// Sums GetLaserLength over every current line. The result is 0 when no lines exist.
        /// </summary>
        public float GetLaserDistance() {
            float result = 0;
            lines.ForEach (delegate(LaserLineLogic currentLine) {
                result += currentLine.GetLaserLength ();
            });
            return result;
        }


        /// <summary>
        /// Compares the exact runtime type, so only components whose class is Prism itself are
        /// counted.
        /// </summary>
        public int GetPrismUsedCount() {
            int result = 0;
            map.ForEach (delegate(ShemeComponent currentComponent) {
                if (currentComponent != null && currentComponent.GetType() == typeof(Prism)) {
                    result += 1;
                }
            });
            return result;
        }

        public int GetMirrorUsedCount() {
            int result = 0;
            map.ForEach (delegate(ShemeComponent currentComponent) {
                if (currentComponent != null && currentComponent.GetType() == typeof(Mirror)) {
                    result += 1;
                }
            });
            return result;
        }

        /// <summary>
        /// Counts mirrors and prisms in hintMap, the solution loaded from XML, not in the live
        /// grid.
        /// </summary>
        public int GetCountMirrorPrismEtalon() {
            int result = 0;
            hintMap.ForEach (delegate(ShemeComponent currentComponent) {
                if (currentComponent != null && (currentComponent.GetType () == typeof(Mirror) || currentComponent.GetType () == typeof(Prism))) {
                    result += 1;
                }
            });
            return result;
        }

        /// <summary>
        /// True only when all 80 cells are null.
        /// </summary>
        public bool IsMapFree() {
            bool result = true;
            map.ForEach (delegate(ShemeComponent obj) {
                if (obj != null) {
                    result = false;
                }
            });
            return result;
        }

        /// <summary>
        /// Starts from six fixed colours. With isBlockKey true, the colour of each BlockKey on the
        /// grid is removed, so when six keys hold all six colours the result is empty.
        /// </summary>
        public List<RGBColor> GetAvalibleBlockKeyColors(bool isBlockKey = false) {
            List<RGBColor> colorSet = new List<RGBColor> ();
            colorSet.Add (RGBColor.CYAN);
            colorSet.Add (RGBColor.RED);
            colorSet.Add (RGBColor.GREEN);
            colorSet.Add (RGBColor.BLUE);
            colorSet.Add (RGBColor.YELLOW);
            colorSet.Add (RGBColor.MAGENTA);

            if (isBlockKey == false) {
                return colorSet;
            }

            map.ForEach (delegate(ShemeComponent currentComponent) {
                if (currentComponent == null) {
                    return;
                }
                if (currentComponent.GetType () != typeof(BlockKey)) {
                    return;
                }
                colorSet.Remove (currentComponent.color);
            });
            return colorSet;
        }

        #endregion

        /// <summary>
        /// Inverse of the indexer: index 19 gives (3,2). An index outside the list returns (-1,-1).
        /// </summary>
        public Vector2 PositionFromIndex(int index) {
            Vector2 result = new Vector2(-1, -1);
            if (index < 0 || index > map.Count - 1) {
                return result;
            }
            result.y = index / columnCount;
            result.x = index % columnCount;
            return result;
        }

        #region Place manipulation methods

        /// <summary>
        /// Does nothing without an active component. Otherwise it rebuilds the whole map so the
        /// component's lines take on the new colour.
        /// </summary>
        public void SetColor(RGBColor newColor) {
            if (activeComponent != null) {
                activeComponent.color = newColor;
                BuildMap();
                if (isConstructorModeEnabled) {
                    modifiedFromLastLoad = true;
                }
            }
        }

        public void RemoveComponent(int x, int y) {
            RemoveComponent(x, y, true);
        }

        /// <summary>
        /// Outgoing lines are deleted first, then incoming lines are cut back, so no line still
        /// points at the component once its cell is cleared. needToBuildMap also decides whether
        /// stock is returned: CheckBlockKey passes false, so blocks hidden by a key give nothing
        /// back.
        /// </summary>
        public void RemoveComponent(int x, int y, bool needToBuildMap) {
            if (isPlaceEmpty(x, y)) {
                return;
            }
            ShemeComponent currentComponent = this[x, y];
            //remove all OLD output lines
            List<LaserLineLogic> outputLines = currentComponent.GetAllOutputLaserLineForRemove();
            for (int i = outputLines.Count - 1; i >= 0; --i) {
                DisconnectOutputLine (outputLines [i]);
            }
            //remove all input lines
            List<LaserLineLogic> inputLines = currentComponent.inputLaserLines;
            // Each of these lines ends at this component, and DisconectInputLine removes it from
            // this same list, so walking from the end keeps the remaining indexes valid.
            for (int i = inputLines.Count - 1; i >= 0; --i) {
                DisconectInputLine (inputLines [i]);
            }

            if (needToBuildMap) {
                if (availableComponentBalance [this[x, y].GetName()] >= 0) {
                    availableComponentBalance [this[x, y].GetName()] += 1;
                }
            }

            //remove component
            this[x, y].deleted = true;
            this[x, y] = null;

            // PlaceComponent does not call BuildMap, but removal does when asked, so lines blocked
            // by the removed component extend again at once.
            if (needToBuildMap) {
                BuildMap();
            }

            if (isConstructorModeEnabled) {
                modifiedFromLastLoad = true;
            }
        }

        public bool isPlaceEmpty(int x, int y) {
            if (this[x, y] != null) {
                return false;
            }
            return true;
        }

        public bool PlaceComponent(int x, int y, ShemeComponent newComponent) {
            return PlaceComponent (x, y, newComponent, true);
        }

        public bool PlaceComponent(int x, int y, ShemeComponent newComponent, bool needToBuild) {
            return PlaceComponent (x, y, newComponent, needToBuild, false);
        }

        /// <summary>
        /// Fails without any change when the cell is taken or newComponent is null. The position is
        /// written before any type-specific step so later code can read it.
        /// </summary>
        public bool PlaceComponent(int x, int y, ShemeComponent newComponent, bool needToBuild, bool isXmlPlace) {
            if (!isPlaceEmpty (x, y)) {
                return false;
            }
            if (newComponent == null) {
                return false;
            }
            //update new position for component
            newComponent.position = new Vector2 (x, y);
            if (newComponent.GetType () == typeof(Teleport)) {
                int countTeleports = map.FindAll (delegate(ShemeComponent obj) {
                    if (obj != null && obj.GetType () == typeof(Teleport)) {
                        return true;
                    }
                    return false;
                }).Count;
                // Pairing happens only when exactly one teleport is already on the grid. The new
                // one is not yet placed at this point, so the first and second teleports are
                // linked both ways, and a third is left without a partner.
                if (countTeleports == 1) {
                    Teleport firstTeleport = (Teleport)map.Find (delegate(ShemeComponent obj) {
                        if (obj != null && obj.GetType () == typeof(Teleport)) {
                            return true;
                        }
                        return false;
                    });
                    ((Teleport)newComponent).friendTeleport = firstTeleport;
                    firstTeleport.friendTeleport = (Teleport)newComponent;
                }
            }
            // Keys loaded from XML keep their saved colour, and a key being moved (drag set in
            // OnDragEnter) keeps its own. Any other new key takes the first colour that no key on
            // the grid already uses.
            if (!isXmlPlace && newComponent.GetType () == typeof(BlockKey) && !((BlockKey)(newComponent)).drag) {
                newComponent.color = GetAvalibleBlockKeyColors (true) [0];
            }
            //place component
            this[x, y] = newComponent;
            //update available count
            if (needToBuild) {
                // Stock is only bookkept here: a count of 0 or -1 is left as is, and placement
                // goes ahead regardless.
                if (availableComponentBalance [this[x, y].GetName()] > 0) {
                    availableComponentBalance [this[x, y].GetName()] -= 1;
                }
                //rebuild all lines througth current position
                RebuildLines(x, y);

            }

            if (isConstructorModeEnabled) {
                modifiedFromLastLoad = true;
            }

            return true;
        }

        /// <summary>
        /// Each line that passes through the cell is detached from its receiver and reset to full
        /// length. The lines stay in the lines list, and only ConnectInputLines can attach them
        /// again.
        /// </summary>
        void RebuildLines(int x, int y) {
            List<LaserLineLogic> throughLines = GetAllLinesThroughPoint (x, y);
            if (throughLines.Count == 0) {
                return;
            }
            foreach (LaserLineLogic currentLine in throughLines) {
                DisconectInputLine (currentLine);
            }
        }

        List<LaserLineLogic> GetAllLinesThroughPoint(int x, int y) {
            return GetAllLinesThroughPoint (new Vector2 (x, y));
        }

        /// <summary>
        /// Scans every line and keeps those whose isPointOnLine accepts the point.
        /// </summary>
        List<LaserLineLogic> GetAllLinesThroughPoint(Vector2 point) {
            List<LaserLineLogic> result = new List<LaserLineLogic> ();
            foreach (LaserLineLogic currentLine in lines) {
                if (currentLine.isPointOnLine (point)) {
                    result.Add (currentLine);
                }
            }
            return result;
        }

        #endregion

        #region Lines methods

        /// <summary>
        /// Используется вместе с DisconnectInputLine, для полного удаления линии
        /// </summary>
        bool DisconnectOutputLine(LaserLineLogic line) {
            line.startComponent.outputLaserLines.Remove (line);
            if (line.endComponent != null) {
                line.endComponent.inputLaserLines.Remove (line);
            }
            lines.Remove (line);
            return true;
        }

        /// <summary>
        /// Используется вместе с DisconnectOutputLine, для полного удаления линии
        /// Используется для линий ВХОДЯЩИХ в объект
        /// НЕ ИЗ ОБЪЕКТА ВЫХОДЯЩИХ!
        /// </summary>
        bool DisconectInputLine(LaserLineLogic line) {
            if (line.endComponent != null) {
                line.endComponent.DisconnectInputLine (line);
                line.endComponent.inputLaserLines.Remove (line);
            }
            line.endComponent = null;
            line.SetLineLength(20f);
            return true;
        }

        #endregion

        #region Map building methodsы

        #region lazers methods

        /// <summary>
        /// Collects only components whose exact type is Laser, in grid order.
        /// </summary>
        public List<ShemeComponent> GetAllLasers() {
            List<ShemeComponent> result = new List<ShemeComponent> ();
            foreach (ShemeComponent currentComponent in map) {
                if (currentComponent == null) {
                    continue;
                }
                if (currentComponent.GetType () == typeof(Laser)) {
                    result.Add (currentComponent); 
                }
            }
            return result;
        }

        /// <summary>
        /// Returns false when the grid has no laser. Otherwise each laser creates its output line
        /// through GetAllocLines, and BuildMap traces those lines across the grid.
        /// </summary>
        public bool StartLasers() {
            bool result = false;
            List<ShemeComponent> lasers = GetAllLasers ();
            if (lasers.Count < 1) {
                return result;
            }
            result = true;
            List <LaserLineLogic> tempLines = new List<LaserLineLogic> ();
            foreach (ShemeComponent currentComponent in lasers) {
                tempLines.AddRange (currentComponent.GetAllocLines ());
            }
            lines.AddRange (tempLines);
            BuildMap ();
            return result;
        }
        #endregion lazers methods

        #region Active component methods

        /// <summary>
        /// Only components whose CanBeActiveComponent allows it become active. On an empty cell or
        /// a refused component, the previous activeComponent stays as it was.
        /// </summary>
        public bool SetActiveComponent(int x, int y) {
            if (isPlaceEmpty (x, y)) {
                return false;
            }
            if (this[x, y].CanBeActiveComponent ()) {
                activeComponent = this[x, y];
                return true;
            }
            return false;
        }

        public void DisactiveAllComponent() {
            activeComponent = null;
        }

        /// <summary>
        /// Truncates the float grid position to whole cell indexes.
        /// </summary>
        public bool OnDragEnter(Vector2 position) {
            return OnDragEnter ((int)position.x, (int)position.y);
        }

        /// <summary>
        /// Lifts a component off the grid so OnDragEnd can drop it elsewhere. A key is marked as
        /// dragged so PlaceComponent keeps its colour, and teleports are unlinked on both sides. A
        /// prism records the directions of its output lines before those lines are deleted.
        /// RemoveComponent then returns the stock and rebuilds the map without the component.
        /// Clearing deleted afterwards lets the same object be placed again, where PlaceComponent
        /// takes the stock back.
        /// </summary>
        public bool OnDragEnter(int x, int y) {
            if (isPlaceEmpty (x, y)) {
                return false;
            }
            activeComponent = this[x, y];
            if (activeComponent.GetType () == typeof(BlockKey)) {
                ((BlockKey)activeComponent).drag = true;
            }
            if (activeComponent.GetType () == typeof(Teleport)) {
                Teleport draggedTeleport = (Teleport)activeComponent;
                if (draggedTeleport.friendTeleport != null) {
                    draggedTeleport.friendTeleport.friendTeleport = null;
                }
                draggedTeleport.friendTeleport = null;
            }
            //disconnect all input lines
            for (int i = activeComponent.inputLaserLines.Count - 1; i >= 0; --i) {
                DisconectInputLine (activeComponent.inputLaserLines [i]);
            }
            if (activeComponent.GetType () == typeof(Prism)) {
                ((Prism)activeComponent).AddOldDirections (activeComponent.outputLaserLines);
            }
            //remove all output lines
            for (int i = activeComponent.outputLaserLines.Count - 1; i >= 0; --i) {
                DisconnectOutputLine (activeComponent.outputLaserLines [i]);
            }
            RemoveComponent (x, y);
            activeComponent.deleted = false;
            if (isConstructorModeEnabled) {
                modifiedFromLastLoad = true;
            }
            return true;
        }

        public bool OnDragEnd(Vector2 position) {
            return OnDragEnd ((int)position.x, (int)position.y);
        }

        /// <summary>
        /// On an occupied cell the drag ends without placing: activeComponent is cleared and the
        /// lifted component, already removed by OnDragEnter, stays off the grid.
        /// </summary>
        public bool OnDragEnd(int x, int y) {
            if (!isPlaceEmpty (x, y)) {
                activeComponent = null;
                return false;
            }
            PlaceComponent (x, y, activeComponent);
            BuildMap ();
            activeComponent = null;
            return true;
        }

        #endregion

        #region Build map methods

        /// <summary>
        /// 1. Connect all input lines to the some component
        /// 2. Connect input line from one component to the output another component
        /// </summary>
        public bool ConnectInputLines()
        {
            bool result = false;
            foreach (LaserLineLogic currentLine in lines) {
                foreach (ShemeComponent currentComponent in map) {
                    if (currentComponent == null) {
                        continue;
                    }
                    if (currentComponent.CanGetThisLine (currentLine)) {
                        if (currentLine.endComponent != null) {
                            currentLine.endComponent.inputLaserLines.Remove (currentLine);
                        }
                        currentComponent.inputLaserLines.Add (currentLine);
                        currentLine.endComponent = currentComponent;
                        currentLine.endPoint = currentComponent.position;
                        result = true;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Adds every line that components report as newly created, where null means none.
        /// ConstructMap loops again after any addition so the new lines get receivers.
        /// </summary>
        public bool AllocOutputLines(){
            bool res = false;
            foreach(ShemeComponent currentComponent in map) {
                if (currentComponent == null) {
                    continue;
                }
                List<LaserLineLogic> newLines = currentComponent.GetAllocLines ();
                if (newLines == null) {
                    continue;
                }
                lines.AddRange (newLines);
                res = true;
            }
            return res;
        }

        /// <summary>
        /// Components hand over the outputs that no longer apply, and each one is deleted
        /// completely, walking from the end of the returned list.
        /// </summary>
        public bool RemoveOldLaserLine() {
            bool result = false;
            foreach(ShemeComponent currentComponent in map) {
                if (currentComponent == null) {
                    continue;
                }
                List<LaserLineLogic> linesForDeleting = currentComponent.GetOldLines ();
                if (linesForDeleting == null || linesForDeleting.Count == 0) {
                    continue;
                }
                result = true;
                for(int i = linesForDeleting.Count - 1; i >= 0; --i) {
                    DisconnectOutputLine (linesForDeleting [i]);
                }
            }
            return result;
        }

        /// <summary>
        /// Whole-grid passes repeat until no component reports a colour change, so a change travels
        /// along a chain of any length. The result is true if any pass changed something.
        /// </summary>
        public bool UpdateColors() {
            bool result = false;
            bool isMapNeedToUpdate = true;
            while (isMapNeedToUpdate) {
                isMapNeedToUpdate = false;
                foreach (ShemeComponent currentComponent in map) {
                    if (currentComponent == null) {
                        continue;
                    }
                    if (currentComponent.UpdateColors ()) {
                        result = true;
                        isMapNeedToUpdate = true;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Order matters: the lines have to be connected before colours can spread, and keys read
        /// colour-driven state. Outside constructor mode, each key change triggers another trace.
        /// The break at buildCounter &gt; 20 allows at most 21 extra passes. Completion is checked
        /// last, on the final state.
        /// </summary>
        public void BuildMap() {
            ConstructMap ();
            UpdateColors ();
            if (!isConstructorModeEnabled) {
                buildCounter = 0;
                while (CheckBlockKey ()) {
                    if (buildCounter > 20) {
                        break;
                    }
                    buildCounter++;
                    ConstructMap ();
                    UpdateColors ();
                }
                buildCounter = 0;
            }
            UpdatePrismLocks ();
            CheckCompleteGameMap ();
            buildCounter = 0;
        }

        /// <summary>
        /// Connects lines, drops outdated outputs and allocates new ones, repeating until one round
        /// changes nothing. New lines from one round are connected in the next.
        /// </summary>
        void ConstructMap() {
            bool needUpdateLines = true;
            while (needUpdateLines) {
                needUpdateLines = false;
                if (ConnectInputLines ()) {
                    needUpdateLines = true;
                }
                if (RemoveOldLaserLine ()) {
                    needUpdateLines = true;
                }
                if (AllocOutputLines ()) {
                    needUpdateLines = true;
                }
            }
        }

        /// <summary>
        /// An active key takes every Block of its colour off the grid into dependentComponents,
        /// without giving stock back. An inactive key puts its stored blocks back at their saved
        /// positions. Whatever occupies such a cell is removed first, and a mirror or prism there
        /// has its stock refunded here, because the removal is called with false. The key's list is
        /// then reset. Any move returns true, which makes BuildMap trace again.
        /// </summary>
        bool CheckBlockKey() {
            bool result = false;
            List<BlockKey> keysComponents = new List<BlockKey> ();
            foreach (ShemeComponent currentComponent in map) {
                if (currentComponent != null && currentComponent.GetType () == typeof(BlockKey)) {
                    keysComponents.Add ((BlockKey)currentComponent);
                }
            }
            foreach (BlockKey currentKeyComponent in keysComponents) {
                if (currentKeyComponent.isActive) {
                    for (int i = 0; i < map.Count; ++i) {
                        if (map [i] != null 
                            && map [i].GetType () == typeof(Block) 
                            && ((Block)map [i]).color == currentKeyComponent.color) {
                            // Removal leaves the block's position field unchanged, which is what
                            // the restore branch below uses to put it back.
                            currentKeyComponent.dependentComponents.Add (map [i]);
                            RemoveComponent ((int)map [i].position.x, (int)map [i].position.y, false);
                            result = true;
                        }
                    }
                } else {
                    foreach (ShemeComponent currentDependentComponent in currentKeyComponent.dependentComponents) {
                        if (!isPlaceEmpty ((int)currentDependentComponent.position.x, 
                            (int)currentDependentComponent.position.y)) {
                            ShemeComponent tempComponent = this [(int)currentDependentComponent.position.x, 
                                                  (int)currentDependentComponent.position.y];
                            if (tempComponent.GetType () == typeof(Prism) && availableComponentBalance [Prism.Name ()] >= 0) {
                                availableComponentBalance [Prism.Name ()] += 1;
                            }
                            if (tempComponent.GetType() == typeof(Mirror) && availableComponentBalance [Mirror.Name ()] >= 0) {
                                availableComponentBalance [Mirror.Name ()] += 1;
                            }
                            RemoveComponent ((int)currentDependentComponent.position.x, 
                                (int)currentDependentComponent.position.y, false);
                        }
                        PlaceComponent ((int)currentDependentComponent.position.x, (int)currentDependentComponent.position.y, currentDependentComponent);
                        currentDependentComponent.deleted = false;
                        currentKeyComponent.needToDrawComponent.Add (currentDependentComponent);
                        result = true;
                    }
                    currentKeyComponent.dependentComponents = new List<ShemeComponent> ();
                }
            }
            return result;
        }

        void UpdatePrismLocks() {
        }

        #endregion	//Build map methods
        /// <summary>
        /// Does nothing in constructor mode. Otherwise the map counts as complete only when at
        /// least one Target exists and every Target has targetComplete set, so a map without
        /// targets is never complete.
        /// </summary>
        public void CheckCompleteGameMap() {
            if (!isConstructorModeEnabled) {
                List<ShemeComponent> allTarget = map.FindAll (delegate(ShemeComponent currentComponent) {
                    if (currentComponent != null && currentComponent.GetType () == typeof(Target)) {
                        return true;
                    }
                    return false;
                });
                List<ShemeComponent> completeTargets = allTarget.FindAll(delegate (ShemeComponent currentComponent) {
                    return ((Target)currentComponent).targetComplete;
                });
                if (allTarget.Count > 0 && allTarget.Count == completeTargets.Count) {
                    isCurrentMapCompleted = true;
                } else {
                    isCurrentMapCompleted = false;
                }
            }
        }

        /// <summary>
        /// Flips the lock of the active prism. Any other active component, or none, is ignored.
        /// </summary>
        public void SetPrismLocked() {
            if (activeComponent != null && activeComponent.GetType () == typeof(Prism)) {
                ((Prism)activeComponent).isLocked = !((Prism)activeComponent).isLocked;
            }
        }

        /// <summary>
        /// SetNormal runs only for mirrors, because of the &amp;&amp; short-circuit. When it
        /// reports a change, the mirror's first output is deleted so BuildMap allocates a new one
        /// in the new direction.
        /// </summary>
        public bool SetMirrorNormal(Vector2 newNormal) {
            if (activeComponent.GetType () == typeof(Mirror) && ((Mirror)activeComponent).SetNormal (newNormal)) {
                if (activeComponent.outputLaserLines.Count > 0) {
                    DisconnectOutputLine (activeComponent.outputLaserLines [0]);
                }
                BuildMap ();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Passes the start vector to the active prism and returns false on every path.
        /// </summary>
        public bool PrismRotationStart(Vector2 startVector) {
            if (activeComponent.GetType () == typeof(Prism)) {
                ((Prism)activeComponent).RotationLineBegin (startVector);
            }
            return false;
        }

        /// <summary>
        /// When the prism reports that its direction changed, its activeLine is detached and reset
        /// in length so BuildMap traces it again.
        /// </summary>
        public bool PrismRotationMove(Vector2 newDirection) {
            if (activeComponent.GetType () == typeof(Prism)
                && ((Prism)activeComponent).RotationLineMove (newDirection)) {
                DisconectInputLine (((Prism)activeComponent).activeLine);
                BuildMap ();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Laser.RotationMove already turns the first output line. Detaching that line's receiver
        /// here lets BuildMap trace it along the new direction. The active laser must already have
        /// an output line, because both calls index outputLaserLines[0].
        /// </summary>
        public bool LaserRotationMove(Vector2 newDirection) {
            if (activeComponent.GetType () == typeof(Laser)
                && ((Laser)activeComponent).RotationMove (newDirection)) {
                DisconectInputLine (activeComponent.outputLaserLines [0]);
                BuildMap ();
                modifiedFromLastLoad = true;
                return true;
            }
            return false;
        }

        #region to XML map methods

        /// <summary>
        /// Writes the level layout without the player's pieces: mirrors and prisms are skipped.
        /// Lasers also store their direction, and every other entry stores only cell, colour and
        /// name.
        /// </summary>
        public List<ShemeComponentXMLData> GetMapForXML() {
            List<ShemeComponentXMLData> result = new List<ShemeComponentXMLData>();
            for (int i = 0; i < map.Count; ++i) {
                if (map[i] == null) {
                    continue;
                }
                if (map [i].GetType () == typeof(Prism) 
                    || map[i].GetType() == typeof(Mirror)
                    ) {
                    continue;
                }
                ShemeComponentXMLData newComponentXML = new ShemeComponentXMLData ();
                newComponentXML.x = (int)map [i].position.x;
                newComponentXML.y = (int)map [i].position.y;
                newComponentXML.color = map [i].color.NameForXML ();
                newComponentXML.name = map [i].GetNameForXml ();
                if (map [i].GetType () == typeof(Laser)) {
                    newComponentXML.xDirection = ((Laser)map [i]).laserDirection.x;
                    newComponentXML.yDirection = ((Laser)map [i]).laserDirection.y;
                }
                result.Add (newComponentXML);
            }
            return result;
        }

        /// <summary>
        /// Writes the full current solution. Prisms also store their lock, lasers their direction
        /// and mirrors their normal. For each key, the blocks it currently holds off the grid are
        /// written as extra entries under BlockPlaceIndicator's name, ahead of the key's own entry.
        /// </summary>
        public List<ShemeComponentXMLData> GetHintMap() {
            List<ShemeComponentXMLData> result = new List<ShemeComponentXMLData> ();
            for (int i = 0; i < map.Count; ++i) {
                if (map [i] == null) {
                    continue;
                }
                ShemeComponentXMLData newComponentXML = new ShemeComponentXMLData ();
                newComponentXML.x = (int)map [i].position.x;
                newComponentXML.y = (int)map [i].position.y;
                newComponentXML.color = map [i].color.NameForXML ();
                newComponentXML.name = map [i].GetNameForXml ();
                if (map [i].GetType () == typeof(Prism)) {
                        newComponentXML.lockAttribute = ((Prism)map [i]).isLocked;
                } else if (map [i].GetType () == typeof(Laser)) {
                    newComponentXML.xDirection = ((Laser)map [i]).laserDirection.x;
                    newComponentXML.yDirection = ((Laser)map [i]).laserDirection.y;
                } else if (map [i].GetType () == typeof(Mirror)) {
                    newComponentXML.xDirection = ((Mirror)map [i]).mirrorNormal.x;
                    newComponentXML.yDirection = ((Mirror)map [i]).mirrorNormal.y;
                } else if (map [i].GetType () == typeof(BlockKey)) {
                    ((BlockKey)map [i]).dependentComponents.ForEach (delegate(ShemeComponent current) {
                        if (current.GetType () == typeof(Block)) {
                            ShemeComponentXMLData blockComponentXML = new ShemeComponentXMLData ();
                            blockComponentXML.x = (int)current.position.x;
                            blockComponentXML.y = (int)current.position.y;
                            blockComponentXML.color = current.color.NameForXML ();
                            blockComponentXML.name = BlockPlaceIndicator.NameForXml ();
                            result.Add (blockComponentXML);
                        }
                    });
                }

                result.Add (newComponentXML);
            }
            return result;
        }

        /// <summary>
        /// One record per current line with colour and both endpoints; the source and receiver are
        /// not stored.
        /// </summary>
        public List<LaserLineXMLData> GetHintLines() {
            List<LaserLineXMLData> result = new List<LaserLineXMLData> ();
            for (int i = 0; i < lines.Count; ++i) {
                LaserLineXMLData newTempXML = new LaserLineXMLData ();
                newTempXML.color = lines [i].color.NameForXML ();
                newTempXML.xStartPoint = lines [i].startPoint.x;
                newTempXML.yStartPoint = lines [i].startPoint.y;
                newTempXML.xEndPoint = lines [i].endPoint.x;
                newTempXML.yEndPoint = lines [i].endPoint.y;
                result.Add (newTempXML);
            }
            return result;
        }

        #endregion to XML map methods

        #region Build XML map methods

        /// <summary>
        /// Each saved component is placed with needToBuild false and isXmlPlace true, so the stock
        /// is not touched, no lines are rebuilt and keys keep their saved colour. Teleports are
        /// still paired in load order. The caps are then lowered by the placed counts, for example
        /// two teleports give 2 - 2 = 0, and the mirror and prism stock comes from the save. lines
        /// stays empty here.
        /// </summary>
        static public GameMap MapFromXML(GameMapSaveLoad mapXML) {
            GameMap result = new GameMap ();
            for (int i = 0; i < mapXML.map.Count; ++i) {
                ShemeComponent newComponent = ShemeFactory.GenerateEmptyFromXmlName (mapXML.map [i].name);
                newComponent.color = new RGBColor (mapXML.map [i].color);
                if (mapXML.map [i].name == Laser.NameForXml ()) {
                    ((Laser)newComponent).laserDirection = new Vector2 (mapXML.map [i].xDirection, mapXML.map [i].yDirection);
                }
                result.PlaceComponent (mapXML.map [i].x, mapXML.map [i].y, newComponent, false, true);
            }
            result.hintMap = GetHintMap (mapXML);
            result.hintLines = GetHintLines (mapXML);

            result.availableComponentBalance [Laser.Name()] -= result.map.FindAll(delegate(ShemeComponent obj) {
                if (obj != null && obj.GetType () == typeof(Laser)) {
                    return true;
                }
                return false;
            }).Count;
            result.availableComponentBalance [Target.Name()] -= result.map.FindAll(delegate(ShemeComponent obj) {
                if (obj != null && obj.GetType () == typeof(Target)) {
                    return true;
                }
                return false;
            }).Count;
            result.availableComponentBalance [Teleport.Name()] -= result.map.FindAll(delegate(ShemeComponent obj) {
                if (obj != null && obj.GetType () == typeof(Teleport)) {
                    return true;
                }
                return false;
            }).Count;
            result.availableComponentBalance [BlockKey.Name()] -= result.map.FindAll(delegate(ShemeComponent obj) {
                if (obj != null && obj.GetType () == typeof(BlockKey)) {
                    return true;
                }
                return false;
            }).Count;
            result.availableComponentBalance [Mirror.Name ()] = mapXML.mirrorBalance;
            result.availableComponentBalance [Prism.Name ()] = mapXML.prismBalance;
            return result;
        }

        /// <summary>
        /// Builds free-standing components that are never put on a grid, so the position is set
        /// directly and teleports are not paired. Only lasers, mirrors and prisms read their extra
        /// attribute.
        /// </summary>
        static List<ShemeComponent> GetHintMap(GameMapSaveLoad mapXML) {
            List<ShemeComponent> result = new List<ShemeComponent> ();
            for (int i = 0; i < mapXML.hintMap.Count; ++i) {
                ShemeComponent newComponent = ShemeFactory.GenerateEmptyFromXmlName (mapXML.hintMap [i].name);
                newComponent.position = new Vector2 (mapXML.hintMap [i].x, mapXML.hintMap [i].y);
                newComponent.color = new RGBColor (mapXML.hintMap [i].color);
                if (mapXML.hintMap [i].name == Laser.NameForXml ()) {
                    ((Laser)newComponent).laserDirection = new Vector2 (mapXML.hintMap [i].xDirection, mapXML.hintMap [i].yDirection);
                } else if (mapXML.hintMap [i].name == Mirror.NameForXml ()) {
                    ((Mirror)newComponent).mirrorNormal = new Vector2 (mapXML.hintMap [i].xDirection, mapXML.hintMap [i].yDirection);
                } else if (mapXML.hintMap [i].name == Prism.NameForXml ()) {
                    ((Prism)newComponent).isLocked = mapXML.hintMap [i].lockAttribute;
                }
                result.Add (newComponent);
            }
            return result;
        }

        /// <summary>
        /// Rebuilds hint lines from endpoints and colour only, with no source or receiver attached.
        /// </summary>
        static List<LaserLineLogic> GetHintLines(GameMapSaveLoad mapXML) {
            List<LaserLineLogic> result = new List<LaserLineLogic> ();
            for (int i = 0; i < mapXML.hintLines.Count; ++i) {
                LaserLineLogic newTemp = new LaserLineLogic ();
                newTemp.startPoint = new Vector2 (mapXML.hintLines [i].xStartPoint, mapXML.hintLines [i].yStartPoint);
                newTemp.endPoint = new Vector2 (mapXML.hintLines [i].xEndPoint, mapXML.hintLines [i].yEndPoint);
                newTemp.color = new RGBColor (mapXML.hintLines [i].color);
                result.Add (newTemp);
            }
            return result;
        }

        #endregion

        #endregion

        #endregion
    }
}
