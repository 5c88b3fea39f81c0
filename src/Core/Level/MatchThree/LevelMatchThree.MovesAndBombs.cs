using Assets.Scripts.Core.Level.MatchThree.MatchThreeTiles;
using Assets.Scripts.System.Application;
using Assets.Scripts.System.DataBase;
using Assets.Scripts.System.DataBase.Models.Level;
using Assets.Scripts.System.Tools;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Core.Level.MatchThree
{
    /// <summary>
    /// Класс уровня Three
    /// </summary>
    public partial class LevelMatchThree : LevelBase
    {

        /// <summary>
        /// Начинаем анимацию проваливания вниз по полю 
        /// </summary>
        /// <param name="moveModel"> модель движения </param>
        public void MoveItem(MatchThreeMoveModel moveModel)
        {
            // блокируем вбоку во время падения
            m_isMoving = true;
            // запоминаем столбец в котором движется фишка и добавляем его в список падающих фишек
            m_listOfFallingItems.Add(moveModel.ItemToMove);
            // выключаем все колайдеры на время падения фишки
            Singleton<ApplicationContainer>.Instance.EventHolder.OnMatchThreeItemsActivityChangeColiders(false);
            // отмечаем колонку для будующей фишки в которую будем падать
            moveModel.EndColumn = moveModel.ItemToMove.ItemCell.Column;
            // начинаем движение фишки
            moveModel.ItemToMove.MoveToMatchThree(moveModel.EndPosition + m_itemPosCorrection, () =>
            {
                // если фишка начала движение с какой то ячейки 
                if (moveModel.StartCell != null)
                {
                    // сохраняем иформацию 

                    // и удаляем записи о бомба
                    if (moveModel.StartCell.CellModel.BombOnCell != null)
                    {
                        // The bomb travels in the move model and is cleared from the start cell,
                        // so only the landing cell holds it when the fall ends.
                        moveModel.BombOnCell = moveModel.StartCell.CellModel.BombOnCell;
                        moveModel.StartCell.CellModel.BombOnCell = null;
                    }
                    // об эффекте
                    if (moveModel.StartCell.CellModel.RainbowOnCell != null)
                    {
                        // The rainbow effect is carried the same way as the bomb.
                        moveModel.RainbowOnCell = moveModel.StartCell.CellModel.RainbowOnCell;
                        moveModel.StartCell.CellModel.RainbowOnCell = null;
                    }
                    // об льде
                    if (moveModel.StartCell.CellModel.IceOnCell != null)
                    {
                        moveModel.IceOnCell = moveModel.StartCell.CellModel.IceOnCell;
                        // Ice is detached from the start cell's tile list and loses its cell link
                        // while it travels. It is attached again at the landing cell.
                        moveModel.StartCell.CellModel.TilesOnCell.Remove(moveModel.IceOnCell);
                        moveModel.IceOnCell.CurrentCell = null;
                        moveModel.StartCell.CellModel.IceOnCell = null;
                    }
                    // о руде
                    if (moveModel.StartCell.CellModel.OreOnCell != null)
                    {
                        (moveModel.StartCell.CellModel.OreOnCell as TileOre).StartMoving();
                        // The ore is held in the move model before the cell references are
                        // cleared. The neighbour reload below reads its type through the move
                        // model, and the cell fields are nulled only after that call.
                        moveModel.OreOnCell = moveModel.StartCell.CellModel.OreOnCell;
                        moveModel.StartCell.CellModel.TilesOnCell.Remove(moveModel.OreOnCell);
                        // перезагружаем фишки поддерживавшие нас

                        ReloadTileOnNeighbours(moveModel.StartCell, moveModel.OreOnCell.CurrentMatchThreeType, false);

                        // Both links are cleared last, so neither the ore nor the cell still
                        // points at the other once the ore is in flight.
                        moveModel.StartCell.CellModel.OreOnCell.CurrentCell = null;
                        moveModel.StartCell.CellModel.OreOnCell = null;
                    }
                    // освобождаем ячейку где была фишка
                    moveModel.StartCell.CellModel.CellType = TypeOfCell.Cell_Emty;
                }
            }, (speed) =>
            {
                // получаем ячейку для дальнейшего движения

                MatchThreeCell cell = Singleton<ApplicationContainer>.Instance.EventHolder.OnCheckBottom(moveModel.ItemToMove.ItemCell);
                // если фишку еще можно двигать
                if (cell != null)
                {
                    // если это не последний снизу ряд то
                    if (moveModel.EndCell.Row < m_levelModel.rowsCount)
                    {
                        // делаем свап с нижней ячейкой
                        SwapCollapse(m_fieldCellsArray[moveModel.EndCell.Row + 1, moveModel.EndCell.Column], null, false);
                    }

                    // запоминаем предыдущие параметры
                    moveModel.StartSpeed = speed;
                    // Each step continues from the cell where the last one ended. StartSpeed
                    // carries the current speed into the next step so the fall does not restart
                    // from rest at every cell.
                    moveModel.EndPosition = cell.transform.position;
                    moveModel.EndColumn = cell.Column;
                    moveModel.EndCell = cell;
                    // The item's current cell becomes the new start, so the callback on the next
                    // step strips bomb, rainbow, ice and ore from the right cell.
                    moveModel.StartCell = moveModel.ItemToMove.ItemCell;

                    // делаем свап текущей ячейки и дочерней 
                    SwapTwoCells(moveModel.ItemToMove.ItemCell, cell);

                    // опускаем фишку 
                    MoveItem(moveModel);
                    // The recursive MoveItem call has just added the same item again, so this
                    // Remove takes out one of the two entries and the item stays listed exactly
                    // once while it keeps falling.
                    m_listOfFallingItems.Remove(moveModel.ItemToMove);

                }
                else
                {
                    // звук

                    if (!Singleton<ApplicationContainer>.Instance.AudioController.IsPlaying("Match 3_fishka_falling"))
                        Singleton<ApplicationContainer>.Instance.AudioController.PlaySound("m3/Match 3_fishka_falling");

                    // если фишке больше некуда падать

                    // говорим что наша финальная ячейка занято
                    moveModel.ItemToMove.ItemCell.CellModel.CellType = TypeOfCell.Cell_Full;
                    // записываем связанные с ячейкой объекты 
                    moveModel.ItemToMove.ItemCell.CellModel.BombOnCell = moveModel.BombOnCell;
                    // Bomb and rainbow are assigned even when null, so a landing cell never keeps
                    // a bomb or effect from an earlier item.
                    moveModel.ItemToMove.ItemCell.CellModel.RainbowOnCell = moveModel.RainbowOnCell;


                    // если был лед то записываем и его
                    if (moveModel.IceOnCell != null)
                    {
                        // Ice is registered in three places: the cell field, the cell's tile list,
                        // and the tile's own cell link. All three must match, or a later fall will
                        // fail to detach it.
                        moveModel.ItemToMove.ItemCell.CellModel.IceOnCell = moveModel.IceOnCell;
                        moveModel.ItemToMove.ItemCell.CellModel.TilesOnCell.Add(moveModel.IceOnCell);
                        moveModel.ItemToMove.ItemCell.CellModel.IceOnCell.CurrentCell = moveModel.ItemToMove.ItemCell;
                    }
                    // если была руда записываем и ее
                    if (moveModel.OreOnCell != null)
                    {
                        moveModel.ItemToMove.ItemCell.CellModel.OreOnCell = moveModel.OreOnCell;
                        moveModel.ItemToMove.ItemCell.CellModel.TilesOnCell.Add(moveModel.OreOnCell);

                        // The ore needs its cell link first, because the next statement reaches
                        // the cell through that link to mark it.
                        moveModel.ItemToMove.ItemCell.CellModel.OreOnCell.CurrentCell = moveModel.ItemToMove.ItemCell;
                        
                        // проставляем что эта ячейка занята рудой

                        moveModel.ItemToMove.ItemCell.CellModel.OreOnCell.CurrentCell.CellModel.CellType = TypeOfCell.Cell_Ore;

                        // проверяем нужно ли перезагрузить текущую ячейку
                        ReloadTileOnCell(moveModel.ItemToMove.ItemCell, moveModel.ItemToMove.ItemCell.CellModel.OreOnCell.CurrentMatchThreeType, true);
                        // проверяем нужно ли перезагрузить соседние
                        ReloadTileOnNeighbours(moveModel.ItemToMove.ItemCell, moveModel.ItemToMove.ItemCell.CellModel.OreOnCell.CurrentMatchThreeType, true);
                    }
                    // закончили работу со списком падения
                    m_listOfFallingItems.Remove(moveModel.ItemToMove);

                    // в зависимости от типа фишки и ячейка над падение кончилось разными тактиками ее добивания

                    if (moveModel.ItemToMove.CurrentMatchThreeType == MatchThreeElementType.M3_Anchor)
                    {
                        // Anchors are collected as soon as they land, before any match check on
                        // their cell.
                        AnchorCollector(moveModel.ItemToMove.ItemCell);
                    }

                    // проверяем не мешает ли уже стоящая сверху фишка 
                    if (m_fieldCellsArray[moveModel.ItemToMove.ItemCell.Row - 1, moveModel.ItemToMove.ItemCell.Column].CellModel.CellType == TypeOfCell.Cell_In_Action &&
                        m_fieldCellsArray[moveModel.ItemToMove.ItemCell.Row - 1, moveModel.ItemToMove.ItemCell.Column].CellModel.ItemOnCell.CurrentMatchThreeType == moveModel.ItemToMove.CurrentMatchThreeType)
                    {
                        // The cell above is still in action and holds the same type, so a vertical
                        // match may already be forming; the collapse runs only when the analyzer
                        // finds no vertical match from this cell.
                        List<MatchThreeCell> tempCellsForCollapce = m_matchThreeAnalyzer.GetMatchesVertically(moveModel.ItemToMove.ItemCell, FieldCellsArray, false);

                        // если действительно цвета совпадают то прекращаем свап
                        if (tempCellsForCollapce.Count <= 0)
                            SwapCollapse(moveModel.ItemToMove.ItemCell, null, false);
                    }
                    // запускаем свап
                    else
                    {
                        // No matching item is waiting above, so the cell is collapsed at once.
                        SwapCollapse(moveModel.ItemToMove.ItemCell, null, false);
                    }

                }
            }, moveModel.StartSpeed, 1.1f);
        }
       

        #region Bombs

        /// <summary>
        /// Создание бомбы
        /// </summary>
        /// <param name="currentCell"> ячейка где необходимо создать бомбу </param>
        /// <param name="coef"> коэффициент бомбы (тип) </param>
        private void CreateBomb(MatchThreeCell currentCell, int coef)
        {
            // если в ячейке еще нет бомбы
            if (currentCell.CellModel.BombOnCell == null)
            {

                // уменьшаем счтетчик в фабрике
                DecreaseFactoryRequest();

                // звук бомбы
                Singleton<ApplicationContainer>.Instance.AudioController.PlaySound("m3/poyavlenie_bomby");

                // временная переменная
                SpriteRenderer newBombSprite = null;

                // временный тип спрайта в зависимости от типа фишки
                MatchThreeElementType tempCurrentSpriteType = MatchThreeElementType.M3_None;


                // если будущая бомба на 5 взрывается
                switch (coef)
                {
                    // Only coef 4 to 7 creates a sprite. These values map to Bomb_1 to Bomb_4 and
                    // to the same suffix 1 to 4 on the idle sprite path; for example, coef 6 gives
                    // M3_Bomb_3 and the path ending in 3.
                    case 4:
                        tempCurrentSpriteType = MatchThreeElementType.M3_Bomb_1;
                        newBombSprite = ObjectCreator<SpriteRenderer>.Create(Singleton<ApplicationContainer>.Instance.GlobalConst.BombIdlePath + 1);
                        break;
                    // если  бомба на 7 взрывается то
                    case 5:
                        tempCurrentSpriteType = MatchThreeElementType.M3_Bomb_2;
                        newBombSprite = ObjectCreator<SpriteRenderer>.Create(Singleton<ApplicationContainer>.Instance.GlobalConst.BombIdlePath + 2);
                        break;
                    // если  бомба на 9 взрывается то
                    case 6:
                        tempCurrentSpriteType = MatchThreeElementType.M3_Bomb_3;
                        newBombSprite = ObjectCreator<SpriteRenderer>.Create(Singleton<ApplicationContainer>.Instance.GlobalConst.BombIdlePath + 3);
                        break;
                    // если  бомба на 11 взрывается то
                    case 7:
                        tempCurrentSpriteType = MatchThreeElementType.M3_Bomb_4;
                        newBombSprite = ObjectCreator<SpriteRenderer>.Create(Singleton<ApplicationContainer>.Instance.GlobalConst.BombIdlePath + 4);
                        break;
                }

                // отключаем фейдинг (мигание) фишки
                Singleton<ApplicationContainer>.Instance.EventHolder.OnStopFade(currentCell.CellModel.ItemOnCell);

                // зануляем сппрайт фишки в которую встанет бомба
                currentCell.CellModel.ItemOnCell.m_spriteRenderer.color = new Color(
                                                                                                    currentCell.CellModel.ItemOnCell.m_spriteRenderer.color.r,
                                                                                                    currentCell.CellModel.ItemOnCell.m_spriteRenderer.color.g,
                                                                                                    currentCell.CellModel.ItemOnCell.m_spriteRenderer.color.b,
                                                                                                    0f);
                // Alpha 0 and a null sprite hide the item, but its object stays on the cell and
                // carries the bomb as a child, so the bomb moves when the item falls.
                currentCell.CellModel.ItemOnCell.m_spriteRenderer.sprite = null;

                // перемещаем бомбу на туже самую ячейку 
                newBombSprite.transform.parent = currentCell.CellModel.ItemOnCell.transform;
                // A z of -4 places the bomb sprite in front of the hidden item.
                newBombSprite.transform.position = currentCell.transform.position + new Vector3(0f, 0f, -4f);
                newBombSprite.transform.localScale = Vector3.one;

                // сохраняем бомбу в ячейке и фишдке
                currentCell.CellModel.BombOnCell = newBombSprite.gameObject;
                // Bomb items are marked to move diagonally, unlike the item they replaced.
                currentCell.CellModel.ItemOnCell.ItemHoldType = ItemHoldType.Item_Can_Move_Diagonal;
                currentCell.CellModel.ItemOnCell.CurrentMatchThreeType = tempCurrentSpriteType;
                // The object name records type, row and column, for example "M3_Bomb_2_3_5".
                currentCell.CellModel.ItemOnCell.name = tempCurrentSpriteType + "_" + currentCell.Row + "_" + currentCell.Column;

                // заполняем статус ячейки
                currentCell.CellModel.CellType = TypeOfCell.Cell_Full;

                // если бомба только чтоб появилась
                if (m_needLastBombing)
                {
                    // проигрывем анимку появления бомбы
                    AnimationEventHolder effect = ObjectCreator<AnimationEventHolder>.Create(Singleton<ApplicationContainer>.Instance.GlobalConst.BombCreatingHighLight, currentCell.transform);
                    // The highlight is parented to the cell, so it stays put while the bomb item
                    // itself moves.
                    effect.transform.localPosition = Vector3.zero;
                }
            }
        }

        /// <summary>
        /// Взрыв бомб
        /// </summary>
        /// <param name="currentCell"> клетка взрыва </param>
        /// <param name="bCell"> передающаяся вниз по цепи ячейка взрыва бомбы </param>
        private void BombCollaps(MatchThreeCell currentCell, MatchThreeCell bCell)
        {
            // On a few levels, the first bomb explosion also completes a tutorial step. The stored
            // key makes this happen once per step, even across sessions.
            if (m_levelModel.LevelNumber == 4)
            {
                // The key is the tutorial step prefix plus a step offset; the offsets differ per
                // level.
                if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 104))
                {
                    Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 104, 1);
                    // The step is closed before the search for potential matches restarts.
                    Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();
                    Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatches();
                }
            }
            else if (m_levelModel.LevelNumber == 9)
            {
                if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 107))
                {
                    Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 107, 1);
                    Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();
                    Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatches();
                }
            }
            else if (m_levelModel.LevelNumber == 14)
            {
                if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 110))
                {
                    Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 110, 1);
                    Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();
                    Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatches();
                }
            }
            else if (m_levelModel.LevelNumber == 19)
            {
                if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 112))
                {
                    Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 112, 1);
                    Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();
                    Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatches();
                }
            }
            else if (m_levelModel.LevelNumber == 63)
            {
                if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 125))
                {
                    Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 125, 1);
                    Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();
                    Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatches();
                }
            }

            // звук взрыва бомбы
            Singleton<ApplicationContainer>.Instance.AudioController.PlaySound("m3/vzryv_bomby");

            // временный список для взрыва
            List<MatchThreeCell> tempExplosionList = new List<MatchThreeCell>();

            // финальный срабатывающий метод
            Action tempAction = () =>
            {
                // сваливаем все вниз
                TotalCollapse(tempExplosionList, true, false, false, null);
            };

            // если ячейка заполнена или пуста
            if (currentCell.CellModel.CellType == TypeOfCell.Cell_Full ||
                currentCell.CellModel.CellType == TypeOfCell.Cell_Emty)
            {
                // смотрим какая бомба взорвалась
                switch (currentCell.CellModel.ItemOnCell.CurrentMatchThreeType)
                {
                    // если взорвалась бомба на 5 то
                    case MatchThreeElementType.M3_Bomb_1:
                        // запускаем расчет вокруг
                        tempExplosionList = BombExplosion(currentCell, 1);
						// прибавляем количество очков за взорванную бомбу
						AddRainbowScore(Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_RAINBOW_SCORE_BOMB_1);
                        // проигрывается анимация
                        CreateBombAnimExplosion(currentCell, 1.5f, tempAction);
                        // прибавляем количество очков за взорванную бомбу
                        CalculateScore(Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_SCORE_BOMB_1);
                        // Each bomb type records whether the blast touches clouds, using the cell
                        // that passed the explosion down the chain.
                        m_bustBeOnCloud = CheckCellForClouds(currentCell, bCell); ;
                        break;
                    // если взорвалась бомба на 7 то
                    case MatchThreeElementType.M3_Bomb_2:
                        // запускаем расчет вокруг
                        tempExplosionList = BombExplosion(currentCell, 2);
						// прибавляем количество очков за взорванную бомбу
						AddRainbowScore(Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_RAINBOW_SCORE_BOMB_2);
                        // проигрывается анимация
                        CreateBombAnimExplosion(currentCell, 2.5f, tempAction);
                        // прибавляем количество очков за взорванную бомбу
                        CalculateScore(Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_SCORE_BOMB_2);
                        m_bustBeOnCloud = CheckCellForClouds(currentCell, bCell);
                        break;
                    // если взорвалась бомба на 9 то
                    case MatchThreeElementType.M3_Bomb_3:
                        // запускаем расчет вокруг
                        tempExplosionList = BombExplosion(currentCell, 3);
						// прибавляем количество очков за взорванную бомбу
						AddRainbowScore(Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_RAINBOW_SCORE_BOMB_3);
                        // проигрывается анимация
                        CreateBombAnimExplosion(currentCell, 3.5f, tempAction);
                        // прибавляем количество очков за взорванную бомбу
                        CalculateScore(Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_SCORE_BOMB_3);
                        m_bustBeOnCloud = CheckCellForClouds(currentCell, bCell); ;

                        break;
                    // если взорвалась бомба на 11 то
                    case MatchThreeElementType.M3_Bomb_4:
                        // запускаем расчет вокруг
                        tempExplosionList = BombExplosion(currentCell, 4);
						// прибавляем количество очков за взорванную бомбу
						AddRainbowScore(Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_RAINBOW_SCORE_BOMB_4);
                        // проигрывается анимация
                        CreateBombAnimExplosion(currentCell, 4.5f, tempAction);
                        // прибавляем количество очков за взорванную бомбу
                        CalculateScore(Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_SCORE_BOMB_4);
                        m_bustBeOnCloud = CheckCellForClouds(currentCell, bCell); ;
                        break;
                }
            }
        }

        /// <summary>
        /// Взрыв бомб
        /// </summary>
        /// <param name="currentCell"> ячейка мин взрыва </param>
        /// <param name="coef"> коэффициент </param>
        /// <returns> взорванные ячейки </returns>
        private List<MatchThreeCell> BombExplosion(MatchThreeCell currentCell, int coef)
        {
            // массив взорванных ячеек
            List<MatchThreeCell> returnExplosionCells = new List<MatchThreeCell>();
            //  получаем данные о ячейке
            int y = currentCell.Row;
            // Rows map to y and columns to x in the field array, which is indexed [row, column].
            int x = currentCell.Column;
            // границы поля взрывов
            int lStart = x;
            // The blast rectangle is clamped to the field. For example, coef 2 at column 1 gives
            // lStart 0 and rEnd 3.
            lStart -= coef;
            if (lStart < 0) lStart = 0;
            int uStart = y;
            uStart -= coef;
            if (uStart < 0) uStart = 0;
            int rEnd = x;
            rEnd += coef;
            // Right and bottom bounds stop at the last index, for example column 7 on an 8-column
            // field.
            if (rEnd >= m_levelModel.columnsCount) rEnd = m_levelModel.columnsCount - 1;
            int dEnd = y;
            dEnd += coef;
            if (dEnd >= m_levelModel.rowsCount) dEnd = m_levelModel.rowsCount - 1;
            // объявляем двумерный массив
            int sizeOfBombExplosion = coef * 2 + 1;
            // The pattern is square with odd side 2*coef+1, so the bomb sits at its center. Coef 3
            // gives a 7 by 7 pattern.
            int[,] tempArray = new int[sizeOfBombExplosion, sizeOfBombExplosion];

            // заполняем массив по паганенькому дату
            List<int> markUp = m_bombsExplosionsModel.ExplosionsMarkup[coef - 1];
            // The markup list is read row by row, so it must hold at least (2*coef+1)^2 values.
            // Coef 3 needs 49.
            int c = 0;
            for (int i = 0; i < sizeOfBombExplosion; i++)
            {
                for (int j = 0; j < sizeOfBombExplosion; j++)
                {
                    tempArray[i, j] = markUp[c++];
                }
            }


            // удаляем спрайт бомбы
            if (currentCell.CellModel.BombOnCell != null)
            {
                // The bomb sprite is removed first. The item's type is then set to M3_None, so a
                // chained explosion that reaches this cell again finds no bomb type and does not
                // detonate it a second time.
                UnityEngine.Object.Destroy(currentCell.CellModel.BombOnCell.gameObject);
            }
            // помечаем, что чейка пуста
            currentCell.CellModel.CellType = TypeOfCell.Cell_Emty;
            // помечаем, что фишки нет
            currentCell.CellModel.ItemOnCell.CurrentMatchThreeType = MatchThreeElementType.M3_None;

            // проходимся от стартового полжения до конечного
            int i1 = uStart - (y - coef);
            // i1 and j1 walk the pattern while i and j walk the field. They start at the pattern
            // rows and columns that the clamp cut off, so the pattern stays centred on the bomb.
            for (int i = uStart; i <= dEnd; i++)
            {
                int j1 = lStart - (x - coef);
                for (int j = lStart; j <= rEnd; j++)
                {
                    // A positive markup value marks a cell inside the blast shape; zero leaves it
                    // untouched.
                    if (tempArray[i1, j1] > 0)
                    {
                        MatchThreeCell curCell = m_fieldCellsArray[i, j];

                        // Only these cell types take part in the blast. Any other type is skipped
                        // without being listed.
                        switch (curCell.CellModel.CellType)
                        {
                            // если ячейка пустая полезная
                            case TypeOfCell.Cell_Emty:
                            // если есть фишка то
                            case TypeOfCell.Cell_Full:
                            // попавшая в захват ячйека
                            case TypeOfCell.Cell_Virtual_Hold:
                            // попавшая в захват матчинг ячейка
                            case TypeOfCell.Cell_Virtual_Hold_Matching:
                            // если ячейка с рудой
                            case TypeOfCell.Cell_Ore:
                                // помечаем, что в этой ячейке будет взрыв
                                returnExplosionCells.Add(curCell);
                                // если фишку можно взорвать
                                if (curCell.CellModel.CellType != TypeOfCell.Cell_Virtual_Hold_Matching && curCell.CellModel.CellType != TypeOfCell.Cell_Virtual_Hold)
                                {

                                    // Held cells are listed for the blast but not triggered. Only
                                    // items that allow bomb destruction are checked for being
                                    // bombs.
                                    if (curCell.CellModel.ItemOnCell.IsDestroyByBomb)
                                    {
                                        // если фишка которую можно взорвать сама бомба
                                        switch (curCell.CellModel.ItemOnCell.CurrentMatchThreeType)
                                        {
                                            // если бомба с бомбой на 5
                                            case MatchThreeElementType.M3_Bomb_1:
                                                // уменьшаем счетчик в фабрике
                                                DecreaseFactoryRequest();
                                                // запускаем расчет вокруг
                                                returnExplosionCells.AddRange(BombExplosion(curCell, 1));
                                                // проигрывается анимация
                                                CreateBombAnimExplosion(curCell, 1.5f, null, 0.15f);
												// прибавляем количество очков за взорванную бомбу
												AddRainbowScore(Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_RAINBOW_SCORE_BOMB_1 + Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_RAINBOW_SCORE_BOMB_1);
												// прибавляем количество очков за взорванную бомбу
												CalculateScore(Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_SCORE_BOMB_1);
												// A bomb caught in the blast explodes recursively
												// with its own radius. Its cells are appended, so
												// the list can hold the same cell more than once.
												break;
                                            // если бомма с бомбой на 7
                                            case MatchThreeElementType.M3_Bomb_2:
                                                // уменьшаем счетчик в фабрике
                                                DecreaseFactoryRequest();
                                                // запускаем расчет вокруг
                                                returnExplosionCells.AddRange(BombExplosion(curCell, 2));
                                                // проигрывается анимация
                                                CreateBombAnimExplosion(curCell, 2.5f, null, 0.15f);
												// прибавляем количество очков за взорванную бомбу
												AddRainbowScore(Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_RAINBOW_SCORE_BOMB_2 + Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_RAINBOW_SCORE_BOMB_1);
												// прибавляем количество очков за взорванную бомбу
												CalculateScore(Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_SCORE_BOMB_2);
												// Chained bombs add their own rainbow score plus the
												// Bomb_1 rainbow score. Each chained bomb also
												// decreases the factory request once.
												break;
                                            // если бомб с бомбой на 9
                                            case MatchThreeElementType.M3_Bomb_3:
                                                // уменьшаем счетчик в фабрике
                                                DecreaseFactoryRequest();
                                                // запускаем расчет вокруг
                                                returnExplosionCells.AddRange(BombExplosion(curCell, 3));
                                                // проигрывается анимация
                                                CreateBombAnimExplosion(curCell, 3.5f, null, 0.15f);
												// прибавляем количество очков за взорванную бомбу
												AddRainbowScore(Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_RAINBOW_SCORE_BOMB_3 + Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_RAINBOW_SCORE_BOMB_1);
												// прибавляем количество очков за взорванную бомбу
												CalculateScore(Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_SCORE_BOMB_3);
												break;
                                            // если бомба с бомбой на 11
                                            case MatchThreeElementType.M3_Bomb_4:
                                                // уменьшаем счетчик в фабрике
                                                DecreaseFactoryRequest();
                                                // запускаем расчет вокруг
                                                returnExplosionCells.AddRange(BombExplosion(curCell, 4));
                                                // проигрывается анимация
                                                CreateBombAnimExplosion(curCell, 4.5f, null, 0.15f);
												// прибавляем количество очков за взорванную бомбу
												AddRainbowScore(Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_RAINBOW_SCORE_BOMB_4 + Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_RAINBOW_SCORE_BOMB_1);
												// прибавляем количество очков за взорванную бомбу
												CalculateScore(Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_SCORE_BOMB_4);
												// Chained animations run after a 0.15 second delay,
												// and without a finish action. Only the first bomb
												// in BombCollaps triggers the final collapse.
												break;
                                        }
                                    }
                                }
                                break;
                        }
                    }
                    // The pattern column index advances for every field cell, whether or not it
                    // was hit.
                    j1++;
                }
                i1++;
            }
            // Запись в массив кейсов уничтоженных фишек 

            foreach (var item in returnExplosionCells)
            {
                // Chains can list a cell twice, so each item is added to the matching list only
                // once.
                if (!m_listOfMatchingItems.Contains(item.CellModel.ItemOnCell))
                {
                    m_listOfMatchingItems.Add(item.CellModel.ItemOnCell);
                }
            }

            // возвращаем список ячеек в которых прозвошел взрыв для дальнейших обработок
            return returnExplosionCells;
        }

        /// <summary>
        ///  анимация взрыва бомбы
        /// </summary>
        /// <param name="currentCell"> ячейка </param>
        /// <param name="inxres"> общий скейл анимации взрыва </param>
        /// <param name="onFinish">действие по завершении</param>
        private void CreateBombAnimExplosion(MatchThreeCell currentCell, float inxres, Action onFinish = null, float time = 0)
        {
            // A zero delay plays the explosion at once. Any other delay goes through a timer,
            // which calls back here with zero.
            if (time == 0)
            {
                AnimationEventHolder effect = ObjectCreator<AnimationEventHolder>.Create(Singleton<ApplicationContainer>.Instance.GlobalConst.BombExplosionPath, currentCell.transform);
                effect.name = currentCell.name + "_" + effect.name;
                // A z of -50 places the explosion in front of the bomb and the items.
                effect.transform.localPosition = new Vector3(0f, 0f, -50f);
                // The scale grows with bomb size, from 1.5 for Bomb_1 to 4.5 for Bomb_4, and z
                // stays at 1.
                effect.transform.localScale = new Vector3(inxres, inxres, 1f);
                if (onFinish != null)
                    effect.OnTimeTrigger = onFinish;
            }
            else
            {
                // Placing time before onFinish selects the timer overload rather than this method.
                CreateBombAnimExplosion(currentCell, inxres, time, onFinish );
            }
        }

        private void CreateBombAnimExplosion(MatchThreeCell currentCell, float inxres, float time, Action onFinish = null)
        {
            // The timer fires once after the given time and then creates the explosion with no
            // further delay.
            Timer t = AddTimer();
            t.Init(time, () =>
            {
                CreateBombAnimExplosion(currentCell, inxres, onFinish);
               
            });
        }

        #endregion
    }
}
