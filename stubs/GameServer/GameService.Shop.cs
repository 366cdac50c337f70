// Stand-in game server: characters, store, decorations, in-app purchases and coupons.
using System;
using System.Collections.Generic;
using System.Linq;

using BPProtocol;
using ElneFen.Logic;

namespace GameServer
{
    public partial class GameService
    {
        #region Characters

        /// <summary>
        /// A character of the grade drawn by the stock's probC/B/A/S (grades 1 to 4), among the
        /// unlimited characters of that grade; any unlimited character when none has it. A character
        /// pool (100 + type, or the weekly 300 + type) draws only among that character type's cards.
        /// </summary>
        int drawCharacter(GachaStockData stock)
        {
            var grades = new List<Tuple<int, int>>
            {
                Tuple.Create(kGradeC, stock.probC),
                Tuple.Create(kGradeC + 1, stock.probB),
                Tuple.Create(kGradeC + 2, stock.probA),
                Tuple.Create(kGradeC + 3, stock.probS),
            };
            int grade = pickWeighted(grades, x => x.Item2).Item1;

            int pool = stock.gachaType / 100;
            var cards = m_tables.Characters.CharacterDataDict.Values.Where(x => (pool != 1 && pool != 3) || x.type == stock.gachaType % 100).OrderBy(x => x.ID).ToList();
            var all = cards.Where(x => !x.IsLimited).ToList();
            if (all.Count == 0)
            {
                all = cards;
            }
            var ofGrade = all.Where(x => x.grade == grade).ToList();
            return (ofGrade.Count > 0 ? ofGrade : all)[m_random.Next(ofGrade.Count > 0 ? ofGrade.Count : all.Count)].ID;
        }

        Reply characterGacha(Account account, CharacterGachaBuyRequest request)
        {
            var type = MessageType.CharacterGachaBuyRequest;
            GachaStockData stock;
            if (m_tables.GachaStock == null || !m_tables.GachaStock.GachaStockDataPack.TryGetValue(request.StockId, out stock))
            {
                return fail(type, RequestErrorType.NotFoundId, "no gacha stock " + request.StockId);
            }
            if (m_tables.Characters == null || m_tables.Characters.CharacterDataDict.Count == 0)
            {
                return fail(type, RequestErrorType.LogicalError, "no Character table");
            }

            string paid;
            if (request.IsCoupon)
            {
                if (account.ItemCount(stock.couponID) < 1)
                {
                    return fail(type, RequestErrorType.ItemIsNotEnough, "no coupon item " + stock.couponID);
                }
                account.AddItem(stock.couponID, -1);
                paid = "coupon " + stock.couponID;
            }
            else
            {
                int price = request.isDiscount ? stock.priceDiscountValue : stock.priceValue;
                if (!charge(account, stock.priceType, price))
                {
                    return fail(type, RequestErrorType.ItemIsNotEnough, "costs " + priceText(stock.priceType, price) + ", has " + currencyOf(account, (CurrencyType)stock.priceType));
                }
                paid = priceText(stock.priceType, price);
            }

            var character = addCharacter(account, drawCharacter(stock));
            return ok(new CharacterGachaBuyResult { result = character }, "character " + character.DataID + " for " + paid);
        }

        Reply characterCombine(Account account, CharacterCombineRequest request)
        {
            var type = MessageType.CharacterCombineRequest;
            CharacterCombineData combine;
            GachaStockData stock;
            if (m_tables.CharacterCombine == null || !m_tables.CharacterCombine.CharacterCombineDataDict.TryGetValue((int)request.CombineType, out combine))
            {
                return fail(type, RequestErrorType.NotFoundId, "no combine " + (int)request.CombineType);
            }
            if (m_tables.GachaStock == null || !m_tables.GachaStock.GachaStockDataPack.TryGetValue(request.StockId, out stock) || m_tables.Characters == null)
            {
                return fail(type, RequestErrorType.NotFoundId, "no gacha stock " + request.StockId);
            }

            var materials = new List<CharacterInfo>();
            foreach (string uid in request.MaterialCharacters ?? new List<string>())
            {
                var owned = account.Characters.Find(x => x.UID == uid);
                var data = owned != null ? m_tables.Characters.GetCharacterData(owned.DataID) : null;
                if (owned == null || materials.Contains(owned))
                {
                    return fail(type, RequestErrorType.NotFoundId, "material " + uid + " not owned");
                }
                if (data == null || data.grade != combine.materialGrade)
                {
                    return fail(type, RequestErrorType.LogicalError, "material " + uid + " is not grade " + combine.materialGrade);
                }
                materials.Add(owned);
            }
            if (materials.Count != combine.materialCount)
            {
                return fail(type, RequestErrorType.LogicalError, materials.Count + " materials, needs " + combine.materialCount);
            }
            if (!charge(account, stock.priceType, stock.priceValue))
            {
                return fail(type, RequestErrorType.ItemIsNotEnough, "costs " + priceText(stock.priceType, stock.priceValue) + ", has " + currencyOf(account, (CurrencyType)stock.priceType));
            }

            foreach (var material in materials)
            {
                account.Characters.Remove(material);
            }
            var character = addCharacter(account, drawCharacter(stock));
            if (materials.Exists(x => x.UID == account.CurrentCharacter))
            {
                account.CurrentCharacter = character.UID;
            }
            return ok(new CharacterCombineResult { result = character }, "character " + character.DataID);
        }

        Reply characterChange(Account account, CharacterChangeRequest request)
        {
            var type = MessageType.CharacterChangeRequest;
            if (!account.Characters.Exists(x => x.UID == request.UID))
            {
                return fail(type, RequestErrorType.NotFoundId, "character " + request.UID + " not owned");
            }
            account.CurrentCharacter = request.UID;
            return ok(type, "current " + request.UID);
        }

        Reply collectionComplete(Account account, CharacterCollectionCompleteRequest request)
        {
            var type = MessageType.CharacterCollectionCompleteRequest;
            CharacterCollectionData data;
            if (m_tables.CharacterCollection == null || !m_tables.CharacterCollection.CharacterCollectionDataDict.TryGetValue(request.CollectionID, out data))
            {
                return fail(type, RequestErrorType.NotFoundId, "no collection " + request.CollectionID);
            }
            if (account.CompletedCollections.Contains(request.CollectionID))
            {
                return fail(type, RequestErrorType.AlreadyHasEffect, "already rewarded");
            }
            if (!data.characterList.All(x => account.CollectedCharacters.Contains(x)))
            {
                return fail(type, RequestErrorType.LogicalError, "collection not complete");
            }
            account.CompletedCollections.Add(request.CollectionID);
            return ok(new CharacterCollectionCompleteResult { RewardResult = grant(account, rewardOf(data.rewardData)) }, "collection " + request.CollectionID);
        }

        #endregion

        #region Store and decorations

        Reply storeStockBuy(Account account, StoreStockBuyRequestMessage request)
        {
            var type = MessageType.StoreStockBuyRequestMessage;
            StoreStockData stock;
            if (m_tables.StoreStock == null || !m_tables.StoreStock.StoreStockDataDict.TryGetValue(request.StockId, out stock))
            {
                return fail(type, RequestErrorType.NotFoundId, "no store stock " + request.StockId);
            }
            if (stock.startDate > now || stock.expireDate < now)
            {
                return fail(type, RequestErrorType.LogicalError, "stock not on sale");
            }
            if (account.StarScore < stock.limitStar || account.LastClearStage < stock.limitStage)
            {
                return fail(type, RequestErrorType.LogicalError, "stock locked");
            }
            var reward = rewardOf(stock.reward);
            if (reward.RewardType == RewardType.kLife)
            {
                // The life row fills the hearts (store.desc.life): lives come to MaxLife, not its amount on top.
                refreshLives(account);
                reward.Amount = Math.Max(0, m_tables.MaxLife - account.Life.Value);
            }
            if (!charge(account, stock.priceType, stock.priceValue))
            {
                return fail(type, RequestErrorType.ItemIsNotEnough, "costs " + priceText(stock.priceType, stock.priceValue) + ", has " + currencyOf(account, (CurrencyType)stock.priceType));
            }
            var result = grant(account, reward);
            return ok(new StoreStockBuyResultMessage { RewardResult = result }, "stock " + request.StockId + " for " + priceText(stock.priceType, stock.priceValue));
        }

        /// <summary>
        /// The request names only the decoration: once the player has its UnlockStar stars the unlock
        /// price is taken if it can be paid, otherwise the original price.
        /// </summary>
        Reply decoBuy(Account account, DecoBuyRequest request)
        {
            var type = MessageType.DecoBuyRequest;
            DecorationData data;
            if (m_tables.Decorations == null || !m_tables.Decorations.DecorationDataDict.TryGetValue(request.DecoID, out data))
            {
                return fail(type, RequestErrorType.NotFoundId, "no decoration " + request.DecoID);
            }
            if (account.Decos.Exists(x => x.DecoID == request.DecoID))
            {
                return fail(type, RequestErrorType.AlreadyHasEffect, "already owned");
            }

            string paid;
            if (account.StarScore >= data.UnlockStar && charge(account, data.CurrencyTypeUnlock, data.CurrencyValueUnlock))
            {
                paid = priceText(data.CurrencyTypeUnlock, data.CurrencyValueUnlock);
            }
            else if (charge(account, data.CurrencyTypeOriginal, data.CurrencyValueOriginal))
            {
                paid = priceText(data.CurrencyTypeOriginal, data.CurrencyValueOriginal);
            }
            else
            {
                return fail(type, RequestErrorType.ItemIsNotEnough, "costs " + priceText(data.CurrencyTypeOriginal, data.CurrencyValueOriginal));
            }
            account.Decos.Add(new DecoInfo { DecoID = request.DecoID, Index = -1 });
            return ok(new DecoBuyResult(), "decoration " + request.DecoID + " for " + paid);
        }

        Reply decoEquip(Account account, DecoEquipRequest request)
        {
            var type = MessageType.DecoEquipRequest;
            var placed = request.decoList ?? new List<DecoInfo>();
            foreach (var deco in placed)
            {
                if (!account.Decos.Exists(x => x.DecoID == deco.DecoID))
                {
                    return fail(type, RequestErrorType.NotFoundId, "decoration " + deco.DecoID + " not owned");
                }
            }
            // The client sends only the decorations whose place changed (releases included), so the
            // others keep theirs.
            foreach (var place in placed)
            {
                account.Decos.Find(x => x.DecoID == place.DecoID).Index = place.Index;
            }
            return ok(new DecoEquipResult(), placed.Count + " placed");
        }

        #endregion

        #region Purchases and coupons

        Reply iapReady(Account account, IAPReadyRequest request)
        {
            var type = MessageType.IAPReadyRequest;
            IAPData data;
            if (m_tables.IAP == null || !m_tables.IAP.IAPDataDict.TryGetValue(request.IapID, out data))
            {
                return fail(type, RequestErrorType.NotFoundId, "no product " + request.IapID);
            }
            if (data.start_time > now || data.end_time < now)
            {
                return fail(type, RequestErrorType.LogicalError, "product not on sale");
            }
            var count = account.IAPCounts.Find(x => x.IapID == request.IapID);
            if (data.buy_count > 0 && count != null && count.Count >= data.buy_count)
            {
                return fail(type, RequestErrorType.LogicalError, "bought " + count.Count + " of " + data.buy_count);
            }

            string payload = Guid.NewGuid().ToString("N");
            account.IAPOrders[payload] = new IAPOrder { IapID = request.IapID };
            return ok(new IAPReadyResult { DeveloperPayload = payload }, "order " + payload);
        }

        /// <summary>
        /// The order must be one this account opened for that product, and its receipt one the
        /// server was told is paid (none by default: the billing stand-in never pays). A validated
        /// order asked again gets its first answer.
        /// </summary>
        Reply iapValidation(Account account, IAPValidationRequest request)
        {
            var type = MessageType.IAPValidationRequest;
            IAPOrder order;
            if (request.DeveloperPayload == null || !account.IAPOrders.TryGetValue(request.DeveloperPayload, out order) || order.IapID != request.IapID)
            {
                return fail(type, RequestErrorType.LogicalError, "unknown order");
            }
            if (order.Result != null)
            {
                return ok(new IAPValidationResult { RewardResult = order.Result }, "already validated");
            }
            if (string.IsNullOrEmpty(request.Receipt) || !m_settings.PaidReceipts.Contains(request.Receipt))
            {
                return fail(type, RequestErrorType.LogicalError, "receipt not paid");
            }

            m_settings.PaidReceipts.Remove(request.Receipt);
            var data = m_tables.IAP.IAPDataDict[request.IapID];
            order.Result = grant(account, rewardOf(data.reward));
            var count = account.IAPCounts.Find(x => x.IapID == request.IapID);
            if (count == null)
            {
                count = new IAPCountInfo { IapID = request.IapID, Count = 0 };
                account.IAPCounts.Add(count);
            }
            count.Count++;
            return ok(new IAPValidationResult { RewardResult = order.Result }, "product " + request.IapID);
        }

        Reply couponUse(Account account, CouponUseRequest request)
        {
            var type = MessageType.CouponUseRequest;
            RewardInfo reward;
            string key = request.CouponKey != null ? request.CouponKey.Trim() : null;
            if (string.IsNullOrEmpty(key) || !m_settings.Coupons.TryGetValue(key, out reward))
            {
                return fail(type, RequestErrorType.COUPON_ERROR_WRONG_COUPON, "unknown coupon");
            }
            if (account.UsedCoupons.Contains(key))
            {
                return fail(type, RequestErrorType.COUPON_ERROR_GROUP_COUPON_USED, "coupon already used");
            }
            account.UsedCoupons.Add(key);
            return ok(new CouponUseResult { RewardResult = grant(account, reward) }, "coupon " + key);
        }

        #endregion
    }
}
