/*
 * Holds a card's season, tree, image number and question data, fixed at construction, plus a
 * record of reserved hours for a date.
 */
using System;
using UnityEngine;

public class Card
{
    public Season my_season { get; private set; }       //季节
    public Tree my_tree { get; private set; }           //种类
    public string my_image_path { get; private set; }   //图片路径
    public int card_index { get; private set; }         //图片编号

    string[] qa;        //问答

    public Card(Season season, Tree tree, int image_index, params string[] question_answers)
    {
        card_index = image_index;
        my_season = season;
        my_tree = tree;
        // Image number 991 selects the card back; others map to Cards/ plus tree plus 0 plus the
        // number, e.g. 4 gives a path ending in 04.
        if(image_index == 991)
        {
            my_image_path = "Cards/Back01";
        }
        else
            my_image_path = "Cards/" + tree.ToString() + "0" + image_index.ToString();

        qa = question_answers;
    }

    public Sprite GetMySprite()
    {
        // Loads from Resources on each call and returns null if no sprite exists at the path.
        return Resources.Load<Sprite>(my_image_path);
    }
}

public class CardRecord
{
    public DateTime my_date;
    public int[] reserved_hours;
    public bool reserved_but_not_get_card;

    public CardRecord(DateTime date, params int[] hours)
    {
        my_date = date;
        reserved_hours = hours;
        // A new record starts as reserved but not yet collected.
        reserved_but_not_get_card = true;
    }

}
