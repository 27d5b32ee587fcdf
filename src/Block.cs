using UnityEngine;
using UnityEngine.UI;
using System.Collections;

namespace RALNEZO.MatchPuzzle.Base
{
    /// <summary>
    /// One board block, a child of the MatchContainer's object. Its Image shows the colour and the
    /// item (blank placeholder sprites named "Red", "Red_Box", ...); SetOn/SetOff show or hide it by scale.
    /// </summary>
    public class Block : MonoBehaviour
    {
        public enum State
        {
            Idle,
            Action,
            Empty,
        };

        // ResetGame가 Idle로 바꾸기 전(Ready 중)에는 드래그를 받지 않도록 Empty로 시작
        public State state = State.Empty;
        public Index index;
        public BlockType type;
        public ItemType item;

        private ItemType afterDestroyItem;
        private MatchContainer mContainer;

        // Instantiate(Awake) 때는 아직 부모가 없으므로 처음 쓸 때 찾는다
        private MatchContainer container
        {
            get {
                if (mContainer == null) mContainer = GetComponentInParent<MatchContainer>();
                return mContainer;
            }
        }

        public void SetIndex(int row, int column)
        {
            index = new Index(row, column);
        }

        public void SetIndexAndPosition(int row, int column)
        {
            SetIndex(row, column);
            SetPosition(row, column);
        }

        // 자리만 옮긴다 (보드 위 row -1, -2 ... 도 가능)
        public void SetPosition(int row, int column)
        {
            transform.localPosition = container.IndexToPosition(row, column);
        }

        public void SetRandomType()
        {
            type = (BlockType) UnityEngine.Random.Range(0, 5);
            ShowImage();
        }

        public void SetItem(ItemType itemType)
        {
            item = itemType;
            ShowImage();
        }

        public void SetState(State blockState)
        {
            state = blockState;
        }

        // 매치로 정해진 아이템: 다음 Destroy 때 없어지지 않고 이 아이템 블록이 된다
        public void SetAfterDestroyItem(ItemType itemType)
        {
            afterDestroyItem = itemType;
        }

        public void SetOn()
        {
            transform.localScale = Vector3.one;
        }

        public void SetOff()
        {
            transform.localScale = Vector3.zero;
        }

        public void Move(Index target)
        {
            container.moveCount++;
            if (state == State.Empty) {
                // 새로 채워지는 블록: 남은 아이템 예약을 지우고 커지면서 나타난다. 아이템 조합 뒤의
                // 축소 트윈보다 나중에 시작해 나중에 끝나므로 다시 보이게 된다.
                afterDestroyItem = ItemType.None;
                LeanTween.scale(gameObject, Vector3.one, 0.3f);
            }
            SetState(State.Action);
            StartCoroutine(Move_C(target));
        }

        IEnumerator Move_C(Index target)
        {
            Vector2 pos = container.IndexToPosition(target);
            LeanTween.moveLocal(gameObject, pos, 0.2f).setEase(LeanTweenType.easeOutSine);
            yield return new WaitForSeconds(0.2f);

            transform.localPosition = pos;
            SetIndex(target.row, target.column);
            SetState(State.Idle);
            container.FinishedMoveEvent(this);
        }

        public bool Destroy()
        {
            if (state == State.Empty || state == State.Action) return false;

            container.AddScore(10);

            if (afterDestroyItem != ItemType.None) {
                SetItem(afterDestroyItem);
                afterDestroyItem = ItemType.None;
                container.PlaySoundChangeToItemBlock();
                return true;
            }

            // 먼저 Empty로 만들고 아이템을 지운 뒤 터뜨린다 (연쇄 때 다시 들어오지 않도록)
            ItemType usedItem = item;
            SetState(State.Empty);
            SetItem(ItemType.None);
            SetOff();

            switch (usedItem) {
                case ItemType.Horizontal:
                    container.EffectItemHorizontal(index);
                    container.PlaySoundDestroyHorizontal();
                    container.DestroyBlockList(container.GetBlocksHorizontal(this));
                    break;
                case ItemType.Vertical:
                    container.EffectItemVertical(index);
                    container.PlaySoundDestroyVertical();
                    container.DestroyBlockList(container.GetBlocksVertical(this));
                    break;
                case ItemType.Box:
                    container.EffectItemBox(index);
                    container.PlaySoundDestroyBox();
                    container.DestroyBlockList(container.GetBlocksBox(this, 3));
                    break;
                case ItemType.Ultimate:
                    container.EffectItemUltimate(index, 0.5f);
                    container.PlaySoundDestroyUltimate();
                    container.DestroyBlockList(container.GetBlocksUltimate(type));
                    break;
            }
            return true;
        }

        void ShowImage()
        {
            Image image = GetComponent<Image>();
            if (image == null) return;
            Sprite sprite = new Sprite();
            sprite.name = (item == ItemType.None) ? type.ToString() : type + "_" + item;
            image.sprite = sprite;
        }
    }
}
