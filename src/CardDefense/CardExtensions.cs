/*
 * Extension helpers that tell an owned card from a table card item, return the item behind either
 * one, and decide whether a card may serve as enhancement material. For that decision a card is
 * resolved to an owned card, and its equip and lock state are checked against collections from
 * DataCollectionFactory. Formation membership is also checked for one card type.
 */
using UnityEngine;
using System;
using System.Linq;
using CardDefense;
using AlbeRex;

namespace CardDefense
{
    public static class CardExtensions
    {
        /// <summary>
        /// 自分はカードであるか。
        /// </summary>
        /// <param name="c"></param>
        /// <returns></returns>
        public static bool IsCard( this ICard c )
        {
            return c is OwnCardData;
        }

        /// <summary>
        /// 自分のカードアイテムを返す。
        /// </summary>
        /// <param name="c"></param>
        /// <returns></returns>
        public static CardTable.Item GetCardItem( this ICard c )
        {
            // An owned card yields its CardItem. Anything else goes through the as cast, so null
            // or a card of neither type gives null.
            if( IsCard( c ) )
            {
                return ( c as OwnCardData ).CardItem;
            }
            return c as CardTable.Item;
        }

        /// <summary>
        /// 所持カードを指定してそのカード自分は強化の材料になれるかを返す。
        /// </summary>
        /// <param name="ocd"></param>
        /// <returns></returns>
        public static bool CouldBeMaterial( this OwnCardData ocd )
        {
            return RealCouldBeMaterial( ocd );
        }

        /// <summary>
        /// カードアイテムを指定してそのカードは素材になれるかを返す。
        /// </summary>
        /// <param name="ci"></param>
        /// <returns></returns>
        public static bool CouldBeMaterial( this CardTable.Item ci )
        {
            return RealCouldBeMaterial( ci );
        }

        /// <summary>
        /// 素材になれるかをチェック処理。
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private static bool RealCouldBeMaterial( object data )
        {
            if( data != null )
            {
                OwnCardData ocd = null;
                var factory = DataCollectionFactory.Instance;

                if( data is CardTable.Item )
                {
                    var ownCards = factory.GetDataCollection<OwnCardCollection>();

                    ocd = ownCards.Find( oc => oc.CardItem == data);
                }
                else if( data is OwnCardData )
                {
                    ocd = ( OwnCardData )data;
                }

                if( ocd != null )
                {
                    // Type 10 must also not be reported by
                    // FormationCollection.ContainFromCharacter. Type 20 only needs to be
                    // unequipped and unlocked. Any other type is decided by
                    // ItemTypeExtensions.Contains alone, whatever its equip or lock state.
                    switch( ocd.CardItem.cardType )
                    {
                        case 10:
                            var formationInfo = factory.GetDataCollection<FormationCollection>();

                            return ( !ocd.IsEquipped && !ocd.Locked && !formationInfo.ContainFromCharacter( ocd ) );

						case 20:
						
                            return ( !ocd.IsEquipped && !ocd.Locked );
							
						default:
							return ItemTypeExtensions.Contains( ocd.CardItem.cardType );
							
                    }
                }
            }
            return false;
        }
    }
}
