/*
 * Runs a row-by-column match-three board built from Block prefabs under a UI RectTransform. It
 * lays out and randomises the grid, turns a pointer drag into a swap of two neighbouring blocks,
 * finds runs of three or more, destroys them, and drops blocks down to refill empty cells. Start
 * builds the array and the layout, then the Ready/Go coroutine calls ResetGame, which starts a
 * self-restarting refill loop that holds back whenever the board is in State.Stop. A drag goes
 * OnBeginDrag, OnDrag, DragComplete, then DragComplete_C, which animates the swap and then
 * destroys matchList, runs an item-combination coroutine, or swaps back. matchList, checkList,
 * mState and containerStopCount are shared by all these paths, and FinishedMoveEvent destroys the
 * collected blocks once moveCount reaches zero.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using System.Collections;
using System.Collections.Generic;
using RALNEZO.MatchPuzzle.Base;

/// <summary>
/// Implementing the three drag handler interfaces lets Unity's EventSystem deliver begin, drag and
/// end events here, and every swap starts from those three methods.
/// </summary>
public class MatchContainer : MonoBehaviour,
                                IBeginDragHandler, IDragHandler, IEndDragHandler
{
    /// <summary>
    /// On lets the refill loop run and drags start. Stop makes the refill loop wait and makes
    /// DragComplete drop new swaps. Off is the starting value and the one ContainerOff sets after
    /// stopping every coroutine.
    /// </summary>
    public enum State
    {
        On,
        Off,
        Stop,
    };

    /// <summary>
    /// rowSize and columnSize size the blocks array in Start only, so changing them later leaves
    /// the array at its old size. Every loop here reads them as its bounds.
    /// </summary>
    public int rowSize;
    public int columnSize;
    /// <summary>
    /// blockSize and blockSpacing are pixel sizes. Together they give blockBeta, the distance
    /// between block centres: 35 + 2 = 37 by default.
    /// </summary>
    public int blockSize = 35;
    public int blockSpacing = 2;
    public GameObject blockPrefab;
    public Text scoreLabel;
    public Text comboLabel;
    public EffectPool effectPool;
    public SoundController soundController;
    /// <summary>
    /// When false, runs of four or five and crossing runs are still destroyed, but SetMatchList_R
    /// gives no block an item.
    /// </summary>
    public bool useItems = true;
    /// <summary>
    /// Indexed [row, column] with row 0 at the top: positions step down as row grows, and refilling
    /// moves blocks toward higher rows.
    /// </summary>
    public Block[,] blocks;

    private RectTransform mRect;
    private State mState = State.Off;
    /// <summary>
    /// Added to every grid coordinate: x moves left by half the rect width and y moves up by the
    /// full rect height, so offsets measured right and downward start from that point.
    /// </summary>
    private Vector2 revisePosition;
    /// <summary>
    /// Offset from that point to the centre of the first cell, computed from the rect width and
    /// rowSize and used on both axes. Example with width 300, rowSize 8 and the defaults: (300 -
    /// (280 + 14)) * 0.5 + 17.5 = 20.5.
    /// </summary>
    private double sidePad;
    private int blockBeta;
    /// <summary>
    /// firstBlock is the block the drag started on, and secondBlock is the neighbour chosen in
    /// OnDrag. DragComplete clears both.
    /// </summary>
    private Block firstBlock, secondBlock;
    /// <summary>
    /// Blocks waiting to be destroyed. isMatch and FinishedMoveEvent add to it through SetMatchList
    /// without clearing it, so runs found from several blocks go out together. DestroyBlockList or
    /// the item coroutines empty it.
    /// </summary>
    private List<Block> matchList = new List<Block>();
    /// <summary>
    /// Threshold on one component of the normalised drag delta: above 0.5 means the drag lies
    /// within 60 degrees of that axis. A diagonal can pass two tests, and the first in OnDrag's
    /// order (up, down, left, right) wins.
    /// </summary>
    private float dragSensitive = 0.5f;
    /// <summary>
    /// preScore is the value the label was last animated toward, and Update starts a new animation
    /// whenever curScore has moved away from it.
    /// </summary>
    private int preScore, curScore;
    private int combo;
    /// <summary>
    /// Seconds since the last combo step, counted only while comboCheck and isMatchDone are both
    /// true. Past 1.3 seconds the combo resets.
    /// </summary>
    private float comboCheckTime;
    private bool comboCheck;
    /// <summary>
    /// Set false when a swap matches and true only when FinishedMoveEvent ends a batch with nothing
    /// to destroy, so the combo timer is held until then.
    /// </summary>
    private bool isMatchDone;

    public RectTransform m_objRect;
    public RectTransform oReady, oGo;

    /// <summary>
    /// Number of ContainerStop(true) calls not yet paired with ContainerStop(false). The board
    /// returns to On only when it drops back to zero.
    /// </summary>
    private int containerStopCount;

    /// <summary>
    /// Highest item already handed out during the current SetMatchList pass, compared through
    /// ItemType's underlying order.
    /// </summary>
    ItemType settedItemType;
    /// <summary>
    /// Results of the recursive countMatch*_R walks. Each countMatch* wrapper zeroes its counter
    /// before the walk and returns it after.
    /// </summary>
    int matchUpCount, matchDownCount, matchLeftCount, matchRightCount;

    /// <summary>
    /// Blocks already visited by the current SetMatchList flood, so the recursion does not walk
    /// back into them.
    /// </summary>
    private List<Block> checkList = new List<Block>();

    private UIScene pUIScene;
    /// <summary>
    /// True while ScoreChange_C runs, so Update starts at most one score animation at a time.
    /// </summary>
    private bool isScoreChange;

	/// <summary>
	/// Counts block moves still to finish. FinishedMoveEvent lowers it and acts only when it
	/// reaches exactly zero; nothing in this class raises it.
	/// </summary>
	[SerializeField]
    public int moveCount;

    #region # ITEM
    // 안건드려도 되는 아이템그림이펙트 Area

    public void EffectItemHorizontal(Index index)
    {
        // z -50 places every effect in front of the blocks. Row effects only need a y, so they
        // take it from IndexRowToPosition.
        Vector2 p = IndexRowToPosition(index.row);
        effectPool.UseItemHorizontal(new Vector3(p.x, p.y, -50));
    }

    public void EffectItemHorizontal3(Index index)
    {
        Vector2 p = IndexRowToPosition(index.row);
        effectPool.UseItemHorizontal3(new Vector3(p.x, p.y, -50));
    }

    public void EffectItemVertical(Index index)
    {
        // Column effects take the column's x and a y at half the rect height from
        // IndexColumnToPosition.
        Vector2 p = IndexColumnToPosition(index.column);
        effectPool.UseItemVertical(new Vector3(p.x, p.y, -50));
    }

    public void EffectItemVertical3(Index index)
    {
        Vector2 p = IndexColumnToPosition(index.column);
        effectPool.UseItemVertical3(new Vector3(p.x, p.y, -50));
    }

    public void EffectItemBox(Index index)
    {
        // Casting to Vector3 gives z 0, which is replaced by -50 for the effect.
        Vector3 p = (Vector3) IndexToPosition(index);
        effectPool.UseItemBox(new Vector3(p.x, p.y, -50));
    }

    public void EffectItemBoxAndBox(Index index)
    {
        Vector3 p = (Vector3) IndexToPosition(index);
        effectPool.UseItemBoxAndBox(new Vector3(p.x, p.y, -50));
    }

    /// <summary>
    /// activeTime is how long the ultimate effect stays. Callers pass 0.1 second per affected block
    /// plus 0.3, matching their own waits.
    /// </summary>
    public void EffectItemUltimate(Index index,float activeTime)
    {
        Vector3 p = (Vector3) IndexToPosition(index);
        effectPool.UseItemUltimate(new Vector3(p.x, p.y, -50), activeTime);
    }

    /// <summary>
    /// Draws a line effect from the item block to one destroyed block. Both ends come from grid
    /// indices, not from the blocks' current transforms.
    /// </summary>
    public void EffectItemUltimateLine(Index from, Index to)
    {
        Vector3 pos1 = (Vector3) IndexToPosition(from);
        Vector3 pos2 = (Vector3) IndexToPosition(to);;
        effectPool.UseItemUltimateLine(new Vector3(pos1.x, pos1.y,-50), new Vector3(pos2.x, pos2.y,-50));
    }

    /// <summary>
    /// The destroy sounds map onto four SoundController clips, and several kinds share PlayCrack or
    /// PlayBeep. Because each kind has its own method, one can be changed without touching the
    /// others.
    /// </summary>
    public void PlaySoundDestroyNormal()
    {
        soundController.PlayBeepDown();
    }

    public void PlaySoundDestroyHorizontal()
    {
        soundController.PlayCrack();
    }

    public void PlaySoundDestroyVertical()
    {
        soundController.PlayCrack();
    }

    public void PlaySoundDestroyBox()
    {
        soundController.PlayCrack();
    }

    public void PlaySoundDestroyUltimate()
    {
        soundController.PlayBeep();
    }

    public void PlaySoundDestroyBoth()
    {
        soundController.PlayCrack();
    }

    public void PlaySoundDestroyBoxAndBoth()
    {
        soundController.PlayCrack();
    }

    public void PlaySoundDestroyBoxAndBox()
    {
        soundController.PlayCrack();
    }

    public void PlaySoundDestroyUltimateAndBoth()
    {
        soundController.PlayBeep();
    }

    public void PlaySoundDestroyUltimateAndBox()
    {
        soundController.PlayBeep();
    }

    public void PlaySoundDestroyUltimateAndUltimate()
    {
        soundController.PlayBeep();
    }

    public void PlaySoundChangeToItemBlock()
    {
        soundController.PlayDribble();
    }

    // SetCombo에서 effect 처리 (건드리지 않도록 ...)
    private void SetCombo(int combo)
    {
        // Returns before storing the value, so without a comboLabel the combo field stays at its
        // initial 0 and AddScore always sees 0.
        if (comboLabel == null) return;

        this.combo = combo;
        // A non-zero combo fades the label in and shrinks it from 1.4 to 1 over 0.3 seconds. Zero
        // fades it out and leaves the last text in place.
        if (combo != 0) {
            LeanTween.textAlpha(comboLabel.rectTransform, 1f, 0.3f).setFrom(0).setEase(LeanTweenType.easeOutExpo);
            LeanTween.scale(comboLabel.gameObject, Vector2.one, 0.3f).setFrom(new Vector2(1.4f, 1.4f)).setEase(LeanTweenType.easeOutExpo);
            comboLabel.text = "COMBO " + this.combo + "!";
        }
        else {
            LeanTween.textAlpha(comboLabel.rectTransform, 0, 0.3f).setFrom(1).setEase(LeanTweenType.easeInOutSine);
        }
    }
    // 건드리지 않도록

    #endregion # ITEM

    #region # CONTAINER RESET,GAMESTART , 건드리지 않도록...

    public void TEST_ContainerReset(RectTransform objRect)
    {
        // Lets other code replay the Ready/Go start sequence; objRect is hidden at the end of it.
        StartCoroutine(TEST_ContainerReset_C(objRect));
    }

    IEnumerator TEST_ContainerReset_C(RectTransform objRect)
    {
        // Timeline: Ready starts a 1.75-second fade. At 1 second the board is reset and Go appears
        // and fades. At 1.75 seconds Ready and objRect are hidden, and at 2.75 seconds Go is
        // hidden.
        LeanTween.alpha(oReady, 0.0f, 1.75f).setEase(LeanTweenType.easeInOutSine);
        yield return new WaitForSeconds(1.0f);
        // ResetGame also calls ContainerOn, so the refill loop starts here while Ready is still
        // fading.
        ResetGame();

        soundController.PlayStartButton();
        oGo.gameObject.SetActive(true);
        LeanTween.alpha(oGo, 0.0f, 1.75f).setEase(LeanTweenType.easeInOutSine);
        yield return new WaitForSeconds(0.75f);
        oReady.gameObject.SetActive(false);
        objRect.gameObject.SetActive(false);

        yield return new WaitForSeconds(1.0f);
        oGo.gameObject.SetActive(false);
    }

    #endregion # CONTAINER RESET,GAMESTART , 건드리지 않도록...

    #region # EVENT
    // 건드리지 않도록
    public void OnBeginDrag(PointerEventData eventData)
    {
        // A drag that starts over nothing, or over an object without the Block tag, returns
        // without changing firstBlock.
        if (!eventData.pointerEnter) return;
        if (eventData.pointerEnter.tag != "Block") return;

        Block block = eventData.pointerEnter.GetComponent<Block>();
        Block.State state = block.state;
        // A block still animating cannot start a drag. firstBlock is cleared so the following
        // OnDrag calls do nothing.
        if (state == Block.State.Action) {
            firstBlock = null;
            return;
        }
        firstBlock = block;
    }

    // 건드리지 않도록
    public void OnDrag(PointerEventData eventData)
    {
        // secondBlock is picked on the first drag event whose direction passes the threshold, and
        // DragComplete then clears firstBlock, so one drag swaps at most once.
        if (!firstBlock) return;
        // Only the direction of this frame's movement is used, not its length or the total
        // distance dragged.
        Vector2 deltaNorm = eventData.delta.normalized;

        int row = firstBlock.index.row;
        int column = firstBlock.index.column;
        if (!secondBlock)
            if (deltaNorm.y > dragSensitive && row - 1 >= 0) {
                secondBlock = blocks[row - 1, column];
                DragComplete();
            }
            else if (deltaNorm.y < -dragSensitive && row + 1 < rowSize) {
                secondBlock = blocks[row + 1, column];
                DragComplete();
            }
            else if (deltaNorm.x < -dragSensitive && column - 1 >= 0) {
                secondBlock = blocks[row, column - 1];
                DragComplete();
            }
            else if (deltaNorm.x > dragSensitive && column + 1 < columnSize) {
                secondBlock = blocks[row, column + 1];
                DragComplete();
            }
    }

    // 건드리지 않도록
    public void OnEndDrag(PointerEventData eventData)
    {
        // 이곳을 건든다면 Container가 멈출 수 있음
        DragComplete();
    }

    #endregion # EVENT

    #region # UNITY

    void Start()
    {
        // The array must exist before InitBlocks fills it, and the layout fields below must be set
        // before any index is turned into a position.
        blocks = new Block[rowSize,columnSize];
        mRect = gameObject.GetComponent<RectTransform>();
        revisePosition = new Vector2(-mRect.rect.width * 0.5f, mRect.rect.height);
        sidePad = (mRect.rect.width - (blockSize * rowSize + blockSpacing * (rowSize - 1))) * 0.5 + blockSize * 0.5;
        blockBeta = blockSize + blockSpacing;

        InitBlocks();
        // The start sequence calls ResetGame after one second. Until then the board is Off and no
        // refill loop runs.
        StartCoroutine(TEST_ContainerReset_C(m_objRect));
    }

    void Update()
    {
        // comboCheckTime advances only after a batch has settled, and AddCombo sets it back to 0.
        if (comboCheck && isMatchDone) comboCheckTime += Time.deltaTime;
        // Example: a match settles and 1.3 seconds pass with no new swap match. The combo returns
        // to 0 and the label fades, so the next match starts again at combo 1.
        if (combo != 0 && comboCheckTime > 1.3f) {
            SetCombo(0);
            comboCheck = false;
        }

        // preScore is moved to curScore as soon as an animation starts. Points added while it runs
        // are picked up by the next animation, which starts from this target.
        if (preScore != curScore && !isScoreChange && (scoreLabel != null)) {
            StartCoroutine(ScoreChange_C(preScore,curScore));
            preScore = curScore;
        }
    }

    /// <summary>
    /// One pass of the refill loop: refill empty cells, wait while the board is stopped, wait one
    /// more frame, then start a fresh copy of itself and end. ContainerOff's StopAllCoroutines is
    /// what ends the chain.
    /// </summary>
    IEnumerator UpdateBlockEmptyCheck_C()
    {
        // Stop is checked only after this refill, so it holds back the next refill, not this one.
        BlocksPositionDown();
        while (mState == State.Stop) yield return new WaitForSeconds(0.02f);
        yield return null;
        StartCoroutine(UpdateBlockEmptyCheck_C());
    }

    #endregion # UNITY

    #region # INIT

    // 건드리면 Container의 flow가 멈출수도
    public void InitBlocks()
    {
        // Without a prefab it logs and returns, leaving every cell null.
        if (blockPrefab == null) {
            Debug.Log("blockPrefab field is Null!");
            return;
        }

        for (int row = 0; row < rowSize; row++) {
            for (int column = 0; column < columnSize; column++) {
                // Only null cells get a block, so calling this again keeps existing ones.
                if (blocks[row,column] == null) {
                    GameObject blockObject = Instantiate(blockPrefab);
                    blockObject.transform.SetParent(gameObject.transform, false);
                    // Parked off the board at (-100, -100) until ResetAllBlockPosition places it.
                    blockObject.transform.localPosition = new Vector3(-100, -100, 0);
                    blockObject.transform.localScale = Vector2.one;
                    // OnBeginDrag accepts only objects with this tag.
                    blockObject.tag = "Block";
                    // The name records the starting cell only; later swaps change the index, not
                    // the name.
                    blockObject.name = row.ToString() + " " + column.ToString();

                    Block block = blockObject.GetComponent<Block>();
                    blocks[row,column] = block;
                }
            }
        }
    }

    public void ResetGame()
    {
        // Order matters. Positions come first so each block's index matches its cell before
        // CheckMatchForReset reads it, then types, items and states, and only then the refill loop
        // and visibility. Update then animates the label from the old score to 0.
        curScore = 0;
        ResetAllBlockPosition();
        ResetAllBlockTypeRandom_R();
        ResetAllBlockItemType();
        ResetAllBlockState();
        ContainerOn();
        AllBlockOn();
    }

    public void ResetAllBlockCannotMatch()
    {
        StartCoroutine(ResetAllBlockCannotMatch_C());
    }

    IEnumerator ResetAllBlockCannotMatch_C()
    {
        // Stop pauses the refill loop and drops drags during the one-second pause. mState is then
        // set to On directly, without going through containerStopCount.
        mState = State.Stop;
        ResetAllBlockPosition();
        // Blocks are hidden before their types change, so the reshuffle happens out of sight.
        AllBlockOff();
        yield return new WaitForSeconds(1.0f);
        ResetAllBlockTypeRandom_R();
        AllBlockOn();
        mState = State.On;
    }

    public void ResetAllBlockPosition()
    {
        for (int row = 0; row < rowSize; row++) {
            for (int column = 0; column < columnSize; column++) {
                blocks[row,column].SetIndexAndPosition(row,column);
            }
        }
    }

    /// <summary>
    /// Cells are rolled in row-major order, and each is rerolled until it no longer ends a run of
    /// three. The backward checks are enough for the finished board, because every run of three is
    /// tested when its last cell in scan order is rolled. The forward checks compare against cells
    /// not yet rolled, so their old types can force extra rerolls.
    /// </summary>
    public void ResetAllBlockTypeRandom_R()
    {
        for (int row = 0; row < rowSize; row++) {
            for (int column = 0; column < columnSize; column++) {
                blocks[row,column].SetRandomType();
                while (CheckMatchForReset(blocks[row,column])) {
                    blocks[row,column].SetRandomType();
                }
            }
        }
        // If the new board has no possible move, the whole board is rolled again, repeating until
        // checkMatchPossible finds one.
        if (!checkMatchPossible()) ResetAllBlockTypeRandom_R();
    }

    /// <summary>
    /// True when this block is an end of three equal types: two to the left, two to the right, two
    /// above or two below.
    /// </summary>
    private bool CheckMatchForReset(Block block)
    {
        int row = block.index.row;
        int column = block.index.column;
        BlockType type = block.type;

        if (column >= 2 && type == blocks[row,column - 1].type && type == blocks[row,column - 2].type) return true;
        // column < columnSize - 2 means column + 2 is still on the board; the row test below works
        // the same way.
        if (column < columnSize - 2 && type == blocks[row,column + 1].type && type == blocks[row,column + 2].type)
            return true;
        if (row >= 2 && type == blocks[row - 1,column].type && type == blocks[row - 2,column].type) return true;
        if (row < rowSize - 2 && type == blocks[row + 1,column].type && type == blocks[row + 2,column].type) return true;

        return false;
    }

    public void ResetAllBlockItemType()
    {
        for (int row = 0; row < rowSize; row++) {
            for (int column = 0; column < columnSize; column++) {
                // Clears every item so no block starts the game as a special block.
                blocks[row,column].SetItem(ItemType.None);
            }
        }
    }

    public void ResetAllBlockState()
    {
        for (int row = 0; row < rowSize; row++) {
            for (int column = 0; column < columnSize; column++) {
                // Idle on every block is what CheckDragAble needs before any swap is allowed.
                blocks[row,column].SetState(Block.State.Idle);
            }
        }
    }

    #endregion # INIT

    #region # - BLOCK METHOD

    public void AllBlockOn()
    {
        // SetOn and SetOff are applied to every cell, and ResetAllBlockCannotMatch_C uses the pair
        // to hide a reshuffle.
        for (int row = 0; row < rowSize; row++) {
            for (int column = 0; column < columnSize; column++) {
                blocks[row,column].SetOn();
            }
        }
    }

    public void AllBlockOff()
    {
        for (int row = 0; row < rowSize; row++) {
            for (int column = 0; column < columnSize; column++) {
                blocks[row,column].SetOff();
            }
        }
    }

    #endregion # - BLOCK

    public void ContainerOn()
    {
        // Returns if already On, so repeated calls while On do not start a second refill loop.
        if (mState == State.On) return;
        mState = State.On;
        StartCoroutine(UpdateBlockEmptyCheck_C());
    }

    public void ContainerStop(bool stopCondition)
    {
        // Nesting counter. Two overlapping item coroutines take it 0, 1, 2, and the board stays
        // stopped at 1 after the first finishes. It returns to On when the second brings the count
        // to 0. A false call with no matching true call takes the count below zero and leaves
        // mState as it was.
        if (stopCondition) {
            mState = State.Stop;
            containerStopCount++;
        }
        else {
            containerStopCount--;
            if (containerStopCount == 0) {
                mState = State.On;
            }
        }
    }

    public void ContainerOff()
    {
        // StopAllCoroutines ends every coroutine on this component, including the refill loop, a
        // running swap, item effects and the score animation. containerStopCount is left as it
        // was.
        mState = State.Off;
        StopAllCoroutines();
    }

    public void DestroyBlockList(List<Block> blockList)
    {
        // Calls Destroy on each block in order, then empties the given list. When passed
        // matchList, that clears the shared list for the next match.
        for (int i = 0;i < blockList.Count;i++) {
            blockList[i].Destroy();
        }
        blockList.Clear();
    }

    public void BlocksPositionDown()
    {
        // Refills each column that has Empty blocks. The empty blocks get new random types and are
        // placed above the board, then sink to the top of the column, and every block in the
        // column is told to move to its cell.
        for (int column = columnSize - 1; column >= 0; column--) {
            List<Block> emptyBlockList = GetBlocksEmpty(column);
            if (emptyBlockList.Count != 0) {
                for (int i = 0; i < emptyBlockList.Count; i++) {
                    // The i-th empty block from the top starts at row -1 - i, so the first sits
                    // just above the board and later ones stack higher.
                    emptyBlockList[i].SetPosition(-1 - i,column);
                    emptyBlockList[i].SetRandomType();
                }
                // Working bottom-up, each block sinks past Empty blocks below it, so non-empty
                // blocks fall and empty ones rise. Example with rows 0 to 4 holding A, E1, B, E3,
                // C: the result is E3, E1, A, B, C, and E3, parked at -2, lands in row 0 above E1,
                // parked at -1.
                for (int row = rowSize-1; row >= 0; row--) {
                    BlockIndexDown_R(blocks[row,column]);
                }
                for (int row = 0; row < rowSize; row++) {
                    // Move is called for every block in the column, including ones whose index did
                    // not change.
                    blocks[row,column].Move(new Index(row,column));
                }
            }
        }
    }

    public void AddScore(int basePoint)
    {
        // Scales by 10% per combo step above 1, then rounds. Base 100 gives 100 at combo 1, 120 at
        // combo 3 and 90 at combo 0.
        int addPoint = Mathf.RoundToInt(basePoint + (basePoint * ((combo - 1) * 0.1f)));
        curScore += addPoint;
    }

    public void AddCombo()
    {
        // Restarts the reset timer and raises the combo by one through SetCombo, which also
        // updates the label.
        comboCheckTime = 0;
        comboCheck = true;

        int tempCombo = combo + 1;
        SetCombo(tempCombo);
    }

    #region # GetBlocks

    public List<Block> GetBlocksHorizontal(Block block)
    {
        // Every block in the given block's row, left to right.
        List<Block> blockList = new List<Block>();
        for (int column = 0; column < columnSize; column++) {
            blockList.Add(blocks[block.index.row,column]);
        }
        return blockList;
    }

    public List<Block> GetBlocksHorizontal(Block block,int size)
    {
        // Whole rows around the block's row: half = size / 2 rows above it, and the rest below and
        // including it. Size 3 gives rows r-1 to r+1, and size 4 gives r-2 to r+1. Rows off the
        // board are skipped, so the list can be shorter.
        List<Block> blockList = new List<Block>();

        int row = block.index.row;
        int column = block.index.column;
        int half = size / 2;

        for (int i = -half; i < (size - half); i++) {
            if (row + i >= 0 && row + i < rowSize) {
                List<Block> tempBlockList = GetBlocksHorizontal(blocks[row + i,column]);
                for (int t = 0; t < tempBlockList.Count; t++) {
                    blockList.Add(tempBlockList[t]);
                }
            }
        }
        return blockList;
    }

    public List<Block> GetBlocksVertical(Block block)
    {
        List<Block> blockList = new List<Block>();
        for (int row = 0; row < rowSize; row++) {
            blockList.Add(blocks[row,block.index.column]);
        }
        return blockList;
    }

    public List<Block> GetBlocksVertical(Block block,int size)
    {
        // Whole columns around the block's column, chosen the same way as the rows in the sized
        // GetBlocksHorizontal.
        List<Block> blockList = new List<Block>();

        int row = block.index.row;
        int column = block.index.column;
        int half = size / 2;

        for (int i = -half; i < (size - half); i++) {
            if (column + i >= 0 && column + i < columnSize) {
                List<Block> tempBlockList = GetBlocksVertical(blocks[row,column + i]);
                for (int t = 0; t < tempBlockList.Count; t++) {
                    blockList.Add(tempBlockList[t]);
                }
            }
        }
        return blockList;
    }

    public List<Block> GetBlocksVerticalAndHorizontal(Block block)
    {
        // The block's column plus its row without the crossing cell, so no block appears twice:
        // rowSize + columnSize - 1 blocks.
        List<Block> blockList = new List<Block>();

        for (int row = 0; row < rowSize; row++) {
            blockList.Add(blocks[row,block.index.column]);
        }

        for (int column = 0; column < columnSize; column++) {
            if (block.index.column != column) blockList.Add(blocks[block.index.row,column]);
        }

        return blockList;
    }

    public List<Block> GetBlocksBox(Block block,int size)
    {
        // A size-by-size square centred on the block, clipped to the board. Size 5 gives 25 blocks
        // in the middle but 9 at a corner.
        List<Block> blockList = new List<Block>();

        int column = block.index.column;
        int row = block.index.row;
        int half = size / 2;

        for (int i = -half; i < (size - half); i++) {
            for (int j = -half; j < (size - half); j++) {
                int x = column + j;
                int y = row + i;
                if (x >= 0 && x < columnSize && y >= 0 && y < rowSize) {
                    blockList.Add(blocks[y,x]);
                }
            }
        }

        return blockList;
    }

    public List<Block> GetBlocksUltimate(BlockType type)
    {
        // Every block of the given type in row-major order, whatever its item or state.
        List<Block> blockList = new List<Block>();
        foreach (Block block in blocks) {
            if (block.type == type) blockList.Add(block);
        }
        return blockList;
    }

    public List<Block> GetBlocksEmpty(int column)
    {
        // Empty blocks in one column, top to bottom. BlocksPositionDown relies on that order to
        // stack them above the board.
        List<Block> blockList = new List<Block>();
        for (int row = 0; row < rowSize; row++) {
            if (blocks[row, column].state == Block.State.Empty) blockList.Add(blocks[row, column]);
        }
        return blockList;
    }

    #endregion # GetBlocks

    #region # PRIVATE METHODS

    private void BlockSwap(int aRow, int aColumn, int bRow, int bColumn)
    {
        // Swaps two array entries and rewrites both indices; the transforms stay where they are.
        Block blockTemp = blocks[aRow,aColumn];
        blocks[aRow,aColumn] = blocks[bRow,bColumn];
        blocks[bRow,bColumn] = blockTemp;
        blocks[aRow,aColumn].SetIndex(aRow,aColumn);
        blocks[bRow,bColumn].SetIndex(bRow,bColumn);
    }

    private void BlockIndexDown_R(Block block)
    {
        // Sinks a block one row at a time while the cell below is Empty, so the recursion depth is
        // at most rowSize.
        if (block.index.row + 1 < rowSize) {
            if (blocks[block.index.row + 1,block.index.column].state == Block.State.Empty) {
                Index blockA_Index = block.index;
                Index blockB_Index = blocks[block.index.row + 1,block.index.column].index;
                BlockSwap(blockA_Index.row,blockA_Index.column,blockB_Index.row,blockB_Index.column);
                BlockIndexDown_R(block);
            }
        }
    }

    /// <summary>
    /// The coroutine reads firstBlock and secondBlock at its first step. That runs synchronously
    /// inside StartCoroutine, before these fields are cleared, so the order here matters. A drag
    /// while the board is stopped is dropped, and its blocks are cleared all the same.
    /// </summary>
    private void DragComplete()
    {
        if (mState != State.Stop) StartCoroutine(DragComplete_C());
        firstBlock = null;
        secondBlock = null;
    }

    IEnumerator DragComplete_C()
    {
        // When DragComplete is called with only firstBlock set, as OnEndDrag does after a short
        // drag, the coroutine ends here.
        if (!firstBlock || !secondBlock) yield break;

        // block들이 가능한지 체크
        if (!CheckDragAble()) yield break;

        // Copied to locals because DragComplete clears the fields as soon as this coroutine's
        // first step returns.
        Block blockA = firstBlock;
        Block blockB = secondBlock;

        yield return (StartCoroutine(BlockSwap_C(blockA,blockB)));

        // Both calls run even if the first one matches. Each adds its flood to matchList, so runs
        // through either block are destroyed together.
        bool aMatch = isMatch(blockA);
        bool bMatch = isMatch(blockB);
        // Item combinations take priority over plain runs, and any blocks isMatch just put in
        // matchList are destroyed along with the item effect.
        ItemCombineType iMatch = isMatch_ItemCombine(blockA,blockB);

        if (iMatch != ItemCombineType.None) {
            isMatchDone = false;
            AddCombo();
            // Action keeps the two item blocks out of isMatch and makes CheckDragAble refuse new
            // swaps while the effect runs.
            blockA.SetState(Block.State.Action);
            blockB.SetState(Block.State.Action);

            switch (iMatch) {
                case ItemCombineType.Both:
                    yield return (StartCoroutine(DestroyBlockListForBoth(blockA)));
                    break;
                case ItemCombineType.BoxAndBoth:
                    yield return (StartCoroutine(DestroyBlockListForBoxAndBoth(blockA)));
                    break;
                case ItemCombineType.BoxAndBox:
                    yield return (StartCoroutine(DestroyBlockListForBoxAndBox(blockA)));
                    break;
                case ItemCombineType.Ultimate:
                    yield return (StartCoroutine(DestroyBlockListForUltimate(blockA,blockB)));
                    break;
                case ItemCombineType.UltimateAndBoth:
                    yield return (StartCoroutine(DestroyBlockListForUltimateAndBoth(blockA,blockB)));
                    break;
                case ItemCombineType.UltimateAndBox:
                    yield return (StartCoroutine(DestroyBlockListForUltimateAndBox(blockA,blockB)));
                    break;
                case ItemCombineType.UltimateAndUltimate:
                    yield return (StartCoroutine(DestroyBlockListForUltimateAndUltimate(blockA,blockB)));
                    break;
            }
            // After the effect, both blocks shrink away. They become Empty so the refill loop
            // replaces them, and they lose their items so they are plain when reused.
            LeanTween.scale(blockA.gameObject, Vector2.zero, 0.3f).setFrom(Vector2.one).setEase(LeanTweenType.easeInOutSine);
            LeanTween.scale(blockB.gameObject, Vector2.zero, 0.3f).setFrom(Vector2.one).setEase(LeanTweenType.easeInOutSine);

            blockA.SetState(Block.State.Empty);
            blockB.SetState(Block.State.Empty);
            blockA.SetItem(ItemType.None);
            blockB.SetItem(ItemType.None);
        }
        else if (aMatch || bMatch) {
            isMatchDone = false;
            AddCombo();
            // A plain match destroys the collected blocks at once and plays one sound, with no
            // extra wait.
            DestroyBlockList(matchList);
            PlaySoundDestroyNormal();
        }
        else {
            // With no match the same coroutine runs again. The indices were already exchanged, so
            // it moves both blocks back to their starting cells.
            yield return (StartCoroutine(BlockSwap_C(blockA,blockB)));
        }
    }

    IEnumerator BlockSwap_C(Block a,Block b)
    {
        // Action makes CheckDragAble false and isMatch return false for these two until the swap
        // ends.
        a.SetState(Block.State.Action);
        b.SetState(Block.State.Action);

        // Positions come from the indices before the array swap, so each block travels to the
        // other's cell over 0.2 seconds.
        Vector2 blockAPos = IndexToPosition(a.index);
        Vector2 blockBPos = IndexToPosition(b.index);
        LeanTween.moveLocal(a.gameObject, blockBPos, 0.2f).setFrom(blockAPos).setEase(LeanTweenType.easeOutSine);
        LeanTween.moveLocal(b.gameObject, blockAPos, 0.2f).setFrom(blockBPos).setEase(LeanTweenType.easeOutSine);

        yield return new WaitForSeconds(0.2f);

        // Snaps both blocks to their end positions after the wait, in case the tween has not quite
        // finished.
        a.transform.localPosition = blockBPos;
        b.transform.localPosition = blockAPos;

        // Indices are exchanged only after the animation, so until this line each block still
        // reports its old cell.
        BlockSwap(a.index.row,a.index.column,b.index.row,b.index.column);

        a.SetState(Block.State.Idle);
        b.SetState(Block.State.Idle);
    }

    private bool CheckDragAble()
    {
        // Any block on the board that is not Idle, such as one falling or being destroyed, makes
        // the whole swap refused.
        for (int row = 0; row < rowSize; row++) {
            for (int column = 0; column < columnSize; column++) {
                if (blocks[row,column].state != Block.State.Idle) {
                    return false;
                }
            }
        }
        return true;
    }

    private bool isMatch(Block block)
    {
        if (block.state == Block.State.Action) return false;

        int row = block.index.row;
        int column = block.index.column;

        // Counts equal types above and below, and left and right. With one above and one below,
        // the vertical run is 1 + 1 + 1 = 3. On a match it floods from this block into matchList
        // before returning true.
        int matchUp = countMatchUp(row,column);
        int matchDown = countMatchDown(row,column);
        int matchLeft = countMatchLeft(row,column);
        int matchRight = countMatchRight(row,column);

        int matchVertical = 1 + matchUp + matchDown;
        int matchHorizontal = 1 + matchLeft + matchRight;

        if (matchVertical >= 3 || matchHorizontal >= 3) {
            SetMatchList(block);
            return true;
        }
        return false;
    }

    private ItemCombineType isMatch_ItemCombine(Block a,Block b)
    {
        // Maps the two swapped items to a combination, whichever side holds which. A single
        // Horizontal, Vertical or Box swapped with a plain block gives None; only an Ultimate
        // takes effect alone.
        if (a.item == ItemType.None && b.item == ItemType.None) return ItemCombineType.None;
        else if (a.item == ItemType.Horizontal && b.item == ItemType.Horizontal) return ItemCombineType.Both;
        else if (a.item == ItemType.Horizontal && b.item == ItemType.Vertical) return ItemCombineType.Both;
        else if (a.item == ItemType.Vertical && b.item == ItemType.Vertical) return ItemCombineType.Both;
        else if (a.item == ItemType.Vertical && b.item == ItemType.Horizontal) return ItemCombineType.Both;
        else if (a.item == ItemType.Horizontal && b.item == ItemType.Box) return ItemCombineType.BoxAndBoth;
        else if (a.item == ItemType.Box && b.item == ItemType.Horizontal) return ItemCombineType.BoxAndBoth;
        else if (a.item == ItemType.Vertical && b.item == ItemType.Box) return ItemCombineType.BoxAndBoth;
        else if (a.item == ItemType.Box && b.item == ItemType.Vertical) return ItemCombineType.BoxAndBoth;
        else if (a.item == ItemType.Box && b.item == ItemType.Box) return ItemCombineType.BoxAndBox;
        // Ultimate Combines
        else if (a.item == ItemType.Ultimate && b.item == ItemType.Horizontal) return ItemCombineType.UltimateAndBoth;
        else if (a.item == ItemType.Horizontal && b.item == ItemType.Ultimate) return ItemCombineType.UltimateAndBoth;
        else if (a.item == ItemType.Ultimate && b.item == ItemType.Vertical) return ItemCombineType.UltimateAndBoth;
        else if (a.item == ItemType.Vertical && b.item == ItemType.Ultimate) return ItemCombineType.UltimateAndBoth;
        else if (a.item == ItemType.Ultimate && b.item == ItemType.Box) return ItemCombineType.UltimateAndBox;
        else if (a.item == ItemType.Box && b.item == ItemType.Ultimate) return ItemCombineType.UltimateAndBox;
        else if (a.item == ItemType.Ultimate && b.item == ItemType.Ultimate)
            return ItemCombineType.UltimateAndUltimate;
        else if (a.item == ItemType.Ultimate && b.item == ItemType.None) return ItemCombineType.Ultimate;
        else if (a.item == ItemType.None && b.item == ItemType.Ultimate) return ItemCombineType.Ultimate;

        return ItemCombineType.None;
    }

    private void SetMatchList(Block block)
    {
        // Starts a flood from one block. The visited list and the item rank are reset for this
        // pass, but matchList keeps what earlier passes added.
        checkList.Clear();
        settedItemType = ItemType.None;
        SetMatchList_R(block);
    }

    private void SetMatchList_R(Block block)
    {
        // Visits every block reachable through equal-type neighbours, whether or not they form a
        // run. A visited block joins matchList only if its own row or column holds three or more,
        // and it is not already listed, not in Action and not an Ultimate item.
        checkList.Add(block);

        int row = block.index.row;
        int column = block.index.column;
        BlockType type = block.type;

        if (!matchList.Contains(block) && block.state != Block.State.Action && block.item != ItemType.Ultimate) {
            switch (GetMatchType(row,column,type)) {
                case MatchType.None:
                    break;
                case MatchType.Match3Horizontal:
                    // A block in a run of three has any pending item cleared.
                    block.SetAfterDestroyItem(ItemType.None);
                    matchList.Add(block);
                    break;
                case MatchType.Match3Vertical:
                    block.SetAfterDestroyItem(ItemType.None);
                    matchList.Add(block);
                    break;
                case MatchType.Match4Horizontal:
                    // Four in a row gives a Vertical item, four in a column a Horizontal one,
                    // crossing runs a Box, and five or more an Ultimate. The flood starts at the
                    // swapped block, so that block is first in line for the item; later blocks get
                    // one only if their item ranks above the one already given in this pass.
                    if (settedItemType < ItemType.Vertical && useItems) {
                        block.SetAfterDestroyItem(ItemType.Vertical);
                        settedItemType = ItemType.Vertical;
                    }
                    matchList.Add(block);
                    break;
                case MatchType.Match4Vertical:
                    if (settedItemType < ItemType.Horizontal && useItems) {
                        block.SetAfterDestroyItem(ItemType.Horizontal);
                        settedItemType = ItemType.Horizontal;
                    }
                    matchList.Add(block);
                    break;
                case MatchType.MatchBoth:
                    if (settedItemType < ItemType.Box && useItems) {
                        block.SetAfterDestroyItem(ItemType.Box);
                        settedItemType = ItemType.Box;
                    }
                    matchList.Add(block);
                    break;
                case MatchType.Match5:
                    if (settedItemType < ItemType.Ultimate && useItems) {
                        block.SetAfterDestroyItem(ItemType.Ultimate);
                        settedItemType = ItemType.Ultimate;
                    }
                    matchList.Add(block);
                    break;
            }
        }
        // Neighbours are followed on type alone, and the isChecked tests stop the walk from
        // revisiting blocks, so each block in the area is handled once per pass.
        if (isMatchUp(row,column,type) && !isCheckedUp(row,column)) SetMatchList_R(blocks[row - 1,column]);
        if (isMatchDown(row,column,type) && !isCheckedDown(row,column)) SetMatchList_R(blocks[row + 1,column]);
        if (isMatchLeft(row,column,type) && !isCheckedLeft(row,column)) SetMatchList_R(blocks[row,column - 1]);
        if (isMatchRight(row,column,type) && !isCheckedRight(row,column)) SetMatchList_R(blocks[row,column + 1]);
    }

    private MatchType GetMatchType(int row,int column,BlockType type)
    {
        // Classifies a cell by its own runs. If both runs are at least 3 it gives MatchBoth,
        // unless either reaches 5. If only one is at least 3 it gives Match3 or Match4 for that
        // direction, or Match5. If neither is, it gives None. Example: vertical 3 and horizontal 4
        // gives MatchBoth, and horizontal 4 alone gives Match4Horizontal.
        int matchSizeH = 3;
        int matchSizeV = 3;

        int matchUp = countMatchUp(row,column);
        int matchDown = countMatchDown(row,column);
        int matchLeft = countMatchLeft(row,column);
        int matchRight = countMatchRight(row,column);

        int matchVertical = 1 + matchUp + matchDown;
        int matchHorizontal = 1 + matchLeft + matchRight;

        if (matchVertical >= matchSizeV && matchHorizontal >= matchSizeH) {
            if (matchVertical >= 5 || matchHorizontal >= 5) return MatchType.Match5;
            return MatchType.MatchBoth;
        }
        else if (matchVertical < matchSizeV && matchHorizontal >= matchSizeH) {
            if (matchHorizontal >= 5) return MatchType.Match5;
            else if (matchHorizontal == 4) return MatchType.Match4Horizontal;
            return MatchType.Match3Horizontal;
        }
        else if (matchVertical >= matchSizeV && matchHorizontal < matchSizeH) {
            if (matchVertical >= 5) return MatchType.Match5;
            else if (matchVertical == 4) return MatchType.Match4Vertical;
            return MatchType.Match3Vertical;
        }
        return MatchType.None;
    }

    private bool isMatchUp(int row,int column,BlockType type)
    {
        // Neighbour type tests with bounds. These are what the flood follows, and unlike the
        // counters they do not skip Ultimate items.
        if (row > 0 && type == blocks[row - 1,column].type) return true;
        return false;
    }

    private bool isMatchDown(int row,int column,BlockType type)
    {
        if (row < rowSize - 1 && type == blocks[row + 1,column].type) return true;
        return false;
    }

    private bool isMatchLeft(int row,int column,BlockType type)
    {
        if (column > 0 && type == blocks[row,column - 1].type) return true;
        return false;
    }

    private bool isMatchRight(int row,int column,BlockType type)
    {
        if (column < columnSize - 1 && type == blocks[row,column + 1].type) return true;
        return false;
    }

    private bool isCheckedUp(int row,int column)
    {
        // Whether the neighbour was already visited in this pass; checkList.Contains is a linear
        // search.
        if (row > 0 && checkList.Contains(blocks[row - 1,column])) return true;
        return false;
    }

    private bool isCheckedDown(int row,int column)
    {
        if (row < rowSize - 1 && checkList.Contains(blocks[row + 1,column])) return true;
        return false;
    }

    private bool isCheckedLeft(int row,int column)
    {
        if (column > 0 && checkList.Contains(blocks[row,column - 1])) return true;
        return false;
    }

    private bool isCheckedRight(int row,int column)
    {
        if (column < columnSize - 1 && checkList.Contains(blocks[row,column + 1])) return true;
        return false;
    }

    private int countMatchUp(int row,int column)
    {
        // Without a type, the run is measured from the cell's own type. With a type, the
        // neighbours are compared against that type whatever the cell holds, which lets
        // checkMatchPossible test a block as if it had moved there.
        matchUpCount = 0;
        countMatchUp_R(row,column);
        return matchUpCount;
    }

    private int countMatchUp(int row,int column,BlockType type)
    {
        matchUpCount = 0;
        countMatchUp_R(row,column,type);
        return matchUpCount;
    }

    private void countMatchUp_R(int row,int column)
    {
        // Each step compares a block with the next one up. It stops at the board edge, at a type
        // change, or at a block holding an Ultimate item, which is never counted.
        if (row > 0 && blocks[row,column].type == blocks[row - 1,column].type &&
            blocks[row - 1,column].item != ItemType.Ultimate) {
            matchUpCount++;
            countMatchUp_R(row - 1,column);
        }
    }

    private void countMatchUp_R(int row,int column,BlockType type)
    {
        // Only the first neighbour is compared with the given type. The rest of the walk uses the
        // untyped form, which gives the same count because that neighbour already has the type.
        if (row > 0 && type == blocks[row - 1,column].type && blocks[row - 1,column].item != ItemType.Ultimate) {
            matchUpCount++;
            countMatchUp_R(row - 1,column);
        }
    }

    private int countMatchDown(int row,int column)
    {
        matchDownCount = 0;
        countMatchDown_R(row,column);
        return matchDownCount;
    }

    private int countMatchDown(int row,int column,BlockType type)
    {
        matchDownCount = 0;
        countMatchDown_R(row,column,type);
        return matchDownCount;
    }

    private void countMatchDown_R(int row,int column)
    {
        if (row < rowSize - 1 && blocks[row,column].type == blocks[row + 1,column].type &&
            blocks[row + 1,column].item != ItemType.Ultimate) {
            matchDownCount++;
            countMatchDown_R(row + 1,column);
        }
    }

    private void countMatchDown_R(int row,int column,BlockType type)
    {
        // This form keeps passing the type down the walk; the count equals the untyped walk after
        // the first step.
        if (row < rowSize - 1 && type == blocks[row + 1,column].type &&
            blocks[row + 1,column].item != ItemType.Ultimate) {
            matchDownCount++;
            countMatchDown_R(row + 1,column,type);
        }
    }

    private int countMatchLeft(int row,int column)
    {
        matchLeftCount = 0;
        countMatchLeft_R(row,column);
        return matchLeftCount;
    }

    private int countMatchLeft(int row,int column,BlockType type)
    {
        matchLeftCount = 0;
        countMatchLeft_R(row,column,type);
        return matchLeftCount;
    }

    private void countMatchLeft_R(int row,int column)
    {
        if (column > 0 && blocks[row,column].type == blocks[row,column - 1].type &&
            blocks[row,column - 1].item != ItemType.Ultimate) {
            matchLeftCount++;
            countMatchLeft_R(row,column - 1);
        }
    }

    private void countMatchLeft_R(int row,int column,BlockType type)
    {
        if (column > 0 && type == blocks[row,column - 1].type && blocks[row,column - 1].item != ItemType.Ultimate) {
            matchLeftCount++;
            countMatchLeft_R(row,column - 1);
        }
    }

    private int countMatchRight(int row,int column)
    {
        matchRightCount = 0;
        countMatchRight_R(row,column);
        return matchRightCount;
    }

    private int countMatchRight(int row,int column,BlockType type)
    {
        matchRightCount = 0;
        countMatchRight_R(row,column,type);
        return matchRightCount;
    }

    private void countMatchRight_R(int row,int column)
    {
        if (column < columnSize - 1 && blocks[row,column].type == blocks[row,column + 1].type &&
            blocks[row,column + 1].item != ItemType.Ultimate) {
            matchRightCount++;
            countMatchRight_R(row,column + 1);
        }
    }

    private void countMatchRight_R(int row,int column,BlockType type)
    {
        if (column < columnSize - 1 && type == blocks[row,column + 1].type &&
            blocks[row,column + 1].item != ItemType.Ultimate) {
            matchRightCount++;
            countMatchRight_R(row,column + 1);
        }
    }

    private bool checkMatchPossible()
    {
        // Returns true as soon as any block, moved one step in any direction, would complete a run
        // of three with the blocks around its new cell. Both reset paths reshuffle when this finds
        // nothing.
        for (int row = 0; row < rowSize; row++) {
            for (int column = 0; column < columnSize; column++) {
                if (isMatchPossible(row,column,blocks[row,column].type)) {
                    return true;
                }
            }
        }
        return false;
    }

    private bool isMatchPossible(int row,int column,BlockType type)
    {
        // Tries the block's type in each of its four neighbouring cells; each helper checks the
        // board bounds for that cell.
        bool m1 = isMatchPossibleUp(row - 1,column,type);
        bool m2 = isMatchPossibleDown(row + 1,column,type);
        bool m3 = isMatchPossibleLeft(row,column - 1,type);
        bool m4 = isMatchPossibleRight(row,column + 1,type);

        if (m1 || m2 || m3 || m4) return true;
        return false;
    }

    private bool isMatchPossibleUp(int row,int column,BlockType type)
    {
        // Counts the moved block plus the run above its new cell, or plus the runs left and right
        // of it. The cell it left is not counted, so a run back toward the origin is never
        // assumed.
        if (row >= 0) {
            int aRow = row; int aColumn = column;
            const int matchSize = 3;
            int mUp = countMatchUp(aRow,aColumn,type) + 1;
            int mSide = countMatchLeft(aRow,aColumn,type);
            mSide += countMatchRight(aRow,aColumn,type);
            mSide += 1;
            if (mUp >= matchSize || mSide >= matchSize) return true;
        }
        return false;
    }

    private bool isMatchPossibleDown(int row,int column,BlockType type)
    {
        if (row < rowSize) {
            int aRow = row; int aColumn = column;
            const int matchSize = 3;
            int mDown = countMatchDown(aRow,aColumn,type) + 1;
            int mSide = countMatchLeft(aRow,aColumn,type);
            mSide += countMatchRight(aRow,aColumn,type);
            mSide += 1;
            if (mDown >= matchSize || mSide >= matchSize) return true;
        }
        return false;
    }

    private bool isMatchPossibleLeft(int row,int column,BlockType type)
    {
        // Example: a row A A B A. The A in column 3, tried in column 2, finds two more A to the
        // left: 2 + 1 = 3, so a move exists. mHoriz here counts the cells above and below the new
        // cell.
        if (column >= 0) {
            int aRow = row; int aColumn = column;
            const int matchSize = 3;
            int mSide = countMatchLeft(aRow,aColumn,type) + 1;
            int mHoriz = countMatchUp(aRow,aColumn,type);
            mHoriz += countMatchDown(aRow,aColumn,type);
            mHoriz += 1;
            if (mSide >= matchSize || mHoriz >= matchSize) return true;
        }
        return false;
    }

    private bool isMatchPossibleRight(int row,int column,BlockType type)
    {
        if (column < columnSize) {
            int aRow = row; int aColumn = column;
            const int matchSize = 3;
            int mSide = countMatchRight(aRow,aColumn,type) + 1;
            int mHoriz = countMatchUp(aRow,aColumn,type);
            mHoriz += countMatchDown(aRow,aColumn,type);
            mHoriz += 1;
            if (mSide >= matchSize || mHoriz >= matchSize) return true;
        }
        return false;
    }

    private IEnumerator DestroyBlockListForBoth(Block itemBlock)
    {
        // Stops the board, adds the item block's whole row and column to matchList, and destroys
        // them all at once with both line effects. It resumes after 0.3 seconds.
        ContainerStop(true);
        List<Block> temp = GetBlocksVerticalAndHorizontal(itemBlock);
        for (int i = 0; i < temp.Count; i++) {
            if (!matchList.Contains(temp[i])) {
                matchList.Add(temp[i]);
            }
        }
        EffectItemHorizontal(itemBlock.index);
        EffectItemVertical(itemBlock.index);
        DestroyBlockList(matchList);
        PlaySoundDestroyBoth();
        yield return new WaitForSeconds(0.3f);
        ContainerStop(false);
    }

    private IEnumerator DestroyBlockListForBoxAndBoth(Block itemBlock)
    {
        // Clears three rows centred on the item block, waits 0.3 seconds, then clears three
        // columns. The first DestroyBlockList empties matchList, so the column batch is collected
        // fresh.
        ContainerStop(true);
        List<Block> tempB = GetBlocksHorizontal(itemBlock,3);
        for (int i = 0; i < tempB.Count; i++) {
            if (!matchList.Contains(tempB[i])) {
                matchList.Add(tempB[i]);
            }
        }
        DestroyBlockList(matchList);

        EffectItemHorizontal3(itemBlock.index);
        PlaySoundDestroyBoxAndBoth();
        yield return new WaitForSeconds(0.3f);

        List<Block> tempA = GetBlocksVertical(itemBlock,3);
        for (int i = 0; i < tempA.Count; i++) {
            if (!matchList.Contains(tempA[i])) {
                matchList.Add(tempA[i]);
            }
        }
        DestroyBlockList(matchList);

        EffectItemVertical3(itemBlock.index);
        PlaySoundDestroyBoxAndBoth();
        yield return new WaitForSeconds(0.3f);
        ContainerStop(false);
    }

    private IEnumerator DestroyBlockListForBoxAndBox(Block itemBlock)
    {
        // Destroys a 5-by-5 square around the item block. It does not call ContainerStop, so
        // refilling goes on during its 0.3-second wait.
        List<Block> tempA = GetBlocksBox(itemBlock,5);
        for (int i = 0; i < tempA.Count; i++) {
            if (!matchList.Contains(tempA[i])) {
                matchList.Add(tempA[i]);
            }
        }
        DestroyBlockList(matchList);

        EffectItemBoxAndBox(itemBlock.index);
        PlaySoundDestroyBoxAndBox();
        yield return new WaitForSeconds(0.3f);
    }

    private IEnumerator DestroyBlockListForUltimate(Block a,Block b)
    {
        Block itemBlock, anotherBlock;
        // The block holding the Ultimate item is the source. Every block sharing the other block's
        // type, except Ultimate items, is added to whatever matchList already holds.
        if (a.item == ItemType.Ultimate) {
            anotherBlock = b;
            itemBlock = a;
        }
        else {
            anotherBlock = a;
            itemBlock = b;
        }
        ContainerStop(true);
        List<Block> temp = GetBlocksUltimate(anotherBlock.type);
        for (int i = 0; i < temp.Count; i++) {
            if (!matchList.Contains(temp[i]) && temp[i].item != ItemType.Ultimate) {
                matchList.Add(temp[i]);
            }
        }

        // The effect length matches the loop below: 0.1 seconds per block plus the final 0.3, so
        // 12 blocks give 1.5 seconds.
        float tempT = (matchList.Count * 0.1f) + 0.3f;
        EffectItemUltimate(itemBlock.index,tempT);

        // Blocks are destroyed one every 0.1 seconds, each with a line drawn from the source.
        for (int i = 0; i < matchList.Count; i++) {
            matchList[i].Destroy();
            EffectItemUltimateLine(itemBlock.index,matchList[i].index);
            PlaySoundDestroyUltimate();
            yield return new WaitForSeconds(0.1f);
        }
        matchList.Clear();
        yield return new WaitForSeconds(0.3f);
        ContainerStop(false);
    }

    private IEnumerator DestroyBlockListForUltimateAndBoth(Block a,Block b)
    {
        Block itemBlock, anotherBlock;
        // Each plain block of the other type gets a random Horizontal or Vertical item, one every
        // 0.1 seconds, and is then destroyed in a second pass. Blocks that already had an item or
        // were already in matchList are left out of the item step.
        if (a.item == ItemType.Ultimate) {
            anotherBlock = b;
            itemBlock = a;
        }
        else {
            anotherBlock = a;
            itemBlock = b;
        }
        ContainerStop(true);
        List<Block> temp = GetBlocksUltimate(anotherBlock.type);
        // The effect length counts every block of that type, including ones skipped below.
        float tempT = (temp.Count * 0.1f) + 0.3f;
        EffectItemUltimate(itemBlock.index,tempT);
        for (int i = 0; i < temp.Count; i++) {
            if (!matchList.Contains(temp[i]) && temp[i].item == ItemType.None) {
                // Random.Range with int bounds excludes the upper one, so this yields 0 or 1 with
                // equal chance.
                switch (UnityEngine.Random.Range(0,2)) {
                    case 0:
                        temp[i].SetItem(ItemType.Horizontal);
                        break;
                    case 1:
                        temp[i].SetItem(ItemType.Vertical);
                        break;
                }
                matchList.Add(temp[i]);
                EffectItemUltimateLine(itemBlock.index,temp[i].index);
                PlaySoundDestroyUltimateAndBoth();
                yield return new WaitForSeconds(0.1f);
            }
        }

        // The second pass also destroys the blocks isMatch put in matchList, and the 0.1-second
        // wait happens only when Destroy returns true.
        for (int i = 0; i < matchList.Count; i++) {
            if (matchList[i].Destroy()) {
                yield return new WaitForSeconds(0.1f);
            }
        }
        matchList.Clear();
        yield return new WaitForSeconds(0.3f);
        ContainerStop(false);
    }

    private IEnumerator DestroyBlockListForUltimateAndBox(Block a,Block b)
    {
        Block itemBlock, anotherBlock;
        // Same sequence as UltimateAndBoth, except that every plain block of the other type
        // becomes a Box before the destroy pass.
        if (a.item == ItemType.Ultimate) {
            anotherBlock = b;
            itemBlock = a;
        }
        else {
            anotherBlock = a;
            itemBlock = b;
        }
        ContainerStop(true);
        List<Block> temp = GetBlocksUltimate(anotherBlock.type);
        float tempT = (temp.Count * 0.1f) + 0.3f;
        EffectItemUltimate(itemBlock.index,tempT);
        for (int i = 0; i < temp.Count; i++) {
            if (!matchList.Contains(temp[i]) && temp[i].item == ItemType.None) {
                temp[i].SetItem(ItemType.Box);
                matchList.Add(temp[i]);
                EffectItemUltimateLine(itemBlock.index,temp[i].index);
                PlaySoundDestroyUltimateAndBox();
                yield return new WaitForSeconds(0.1f);
            }
        }

        for (int i = 0; i < matchList.Count; i++) {
            if (matchList[i].Destroy()) {
                yield return new WaitForSeconds(0.1f);
            }
        }
        matchList.Clear();
        yield return new WaitForSeconds(0.3f);
        ContainerStop(false);
    }

    private IEnumerator DestroyBlockListForUltimateAndUltimate(Block a,Block b)
    {
        // Destroys every block on the board in row-major order, with the effect and lines drawn
        // from the first swapped block. Only Destroy calls that return true get a line, a sound
        // and a 0.1-second wait.
        ContainerStop(true);
        List<Block> temp = new List<Block>();
        foreach (Block block in blocks) {
            temp.Add(block);
        }
        // The effect length is planned for the whole board: 8 by 8 gives 64 * 0.1 + 0.3 = 6.7
        // seconds.
        float tempT = (temp.Count * 0.1f) + 0.3f;
        EffectItemUltimate(a.index,tempT);

        for (int i = 0; i < temp.Count; i++) {
            if (temp[i].Destroy()) {
                EffectItemUltimateLine(a.index,temp[i].index);
                PlaySoundDestroyUltimateAndUltimate();
                yield return new WaitForSeconds(0.1f);
            }
        }
        matchList.Clear();      // what the swap's isMatch calls added is gone with the rest
        yield return new WaitForSeconds(0.3f);
        ContainerStop(false);
    }

    private IEnumerator ScoreChange_C(int preValue,int currentValue)
    {
        // Steps the shown score from preValue to currentValue in increments of 0.04, about 25
        // steps at least 0.02 seconds apart. Mathf.Lerp clamps, so the last step shows exactly
        // currentValue.
        isScoreChange = true;
        float proc = 0.0f;
        while (true) {
            proc += 0.04f;
            float resValue = Mathf.Lerp(preValue,currentValue,proc);
            // UIScene.GetInst is retried each step until it returns an instance, which is then
            // kept.
            if (pUIScene == null)
                pUIScene = UIScene.GetInst();
            if (pUIScene != null)
                pUIScene.Score((UInt64) resValue);
            scoreLabel.text = Mathf.RoundToInt(resValue).ToString();
            if (proc >= 1.0f) break;
            yield return new WaitForSeconds(0.02f);
        }
        isScoreChange = false;
    }
    #endregion # PRIVATE METHODS

    #region # PUBLIC METHODS

    // 터치때문에 건들만 한곳임 (주의)
    public void FinishedMoveEvent(Block block)
    {
        // block이 움직였을 경우,
        SetMatchList(block);

        // Each finished block has already flooded its runs into matchList. Only when the last
        // outstanding move lands, at exactly zero, is the whole batch destroyed at once.
        moveCount--;
        if (moveCount == 0) {
            bool existMatchCheck = false;
            // existMatchCheck is taken before DestroyBlockList empties matchList.
            if (matchList.Count != 0) existMatchCheck = true;

            DestroyBlockList(matchList);

            if (existMatchCheck) {
                PlaySoundDestroyNormal();
            }
            else {
                // A settled board with nothing to clear is checked for a possible move and
                // reshuffled if it has none, and isMatchDone lets the combo timer start.
                if (!checkMatchPossible()) ResetAllBlockCannotMatch();
                isMatchDone = true;
            }
        }
    }

    #endregion # PUBLIC METHODS

    #region # Position Convert Helper

    // Index를 화면상의 좌표로 바꿔주는 메서드 (픽셀)
    public Vector2 IndexToPosition(Index index)
    {
        // Column gives x and row gives a negative y, both truncated toward zero before
        // revisePosition is added. Example with sidePad 20.5, blockBeta 37 and width 300: column 2
        // gives 94.5, truncated to 94, minus 150, so x = -56.
        Vector2 p = new Vector2((int) (sidePad + index.column * blockBeta),
                                 (int) -(sidePad + index.row * blockBeta));
        return p + revisePosition;
    }

    public Vector2 IndexToPosition(int row,int column)
    {
        // Same formula, taking row and column separately.
        Vector2 p = new Vector2((int) (sidePad + column * blockBeta),
                                 (int) -(sidePad + row * blockBeta));
        return p + revisePosition;
    }

    public Vector2 IndexRowToPosition(int row)
    {
        // x stays at local 0, and unlike IndexToPosition the y offset is not truncated.
        Vector2 p = new Vector2(0,(float) -(sidePad + row * blockBeta));
        return p + new Vector2(0,revisePosition.y);
    }

    public Vector2 IndexColumnToPosition(int column)
    {
        // y is half the rect height and is not shifted by revisePosition.y.
        Vector2 p = new Vector2((float) (sidePad + column * blockBeta),mRect.rect.height * 0.5f);
        return p + new Vector2(revisePosition.x,0);
    }

    #endregion # Position Convert Helper

    #region # util

    public bool CompareIndex(Index a,Index b)
    {
        // Equal when both row and column match.
        if (a.row == b.row && a.column == b.column)
            return true;
        else
            return false;
    }

    #endregion # util
};
