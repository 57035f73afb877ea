using System;
using System.Collections.Generic;

namespace Evmedex.Collections
{
   /// <summary>
   /// Вспомогательный класс для программного создания коллекций.
   /// </summary>
   /// <remarks>
   /// Класс не содержит собственных полей, перечень методов, свойств и ивентов предопределён и не подлежит расширению.
   /// </remarks>
   public static partial class Collection
   {
   #region AutoMapCollection
   //==========================================================
   /// <summary>
   /// Набор частных классов для создания коллекций с автоматическим соотнесением.
   /// </summary>
   private sealed partial class AutoMapCollection<TS, TK1, TK2, TK3, TE> : AutoMapCollection<TE>, IAutoMapCollection<TS, TK1, TK2, TK3, TE>
   {
      /// <summary>
      /// Добавить любой объект из синхронизируемого перечня в коллекцию.
      /// </summary>
      /// <param name="source">Перечень объектов.</param>
      public static IAutoMapCollection<TS, TK1, TK2, TK3, TE> Create(IEnumerable<TS> source,
         Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1, Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2, Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3,
         Func<TS, TE, TE> updater, IComparer<TK1> comparer1, IComparer<TK2> comparer2, IComparer<TK3> comparer3)
      {
         // The collection starts empty and is filled through AddRange, so every source object goes
         // through the same find-then-update-or-insert path.
         var result = new AutoMapCollection<TS, TK1, TK2, TK3, TE>(sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, updater, comparer1, comparer2, comparer3);
         // Source objects are added one by one in enumeration order. Two source objects with equal
         // keys map to one entity, and the one met later is the last to be passed to the updater.
         result.AddRange(source);
         return result;
      }
   }
   /// <summary>
   /// Набор частных классов для создания коллекций с автоматическим соотнесением.
   /// </summary>
   private sealed class AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> : AutoMapCollection<TE>, IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>
   {
      private readonly Func<TS, TK1> _SourceKeyGetter1;
      private readonly Func<TE, TK1> _TargetKeyGetter1;
      private readonly Func<TS, TK2> _SourceKeyGetter2;
      private readonly Func<TE, TK2> _TargetKeyGetter2;
      private readonly Func<TS, TK3> _SourceKeyGetter3;
      private readonly Func<TE, TK3> _TargetKeyGetter3;
      private readonly Func<TS, TK4> _SourceKeyGetter4;
      private readonly Func<TE, TK4> _TargetKeyGetter4;
      private readonly Func<TS, TE, TE> _Updater;
      private readonly IComparer<TK1> _Comparer1;
      private readonly IComparer<TK2> _Comparer2;
      private readonly IComparer<TK3> _Comparer3;
      private readonly IComparer<TK4> _Comparer4;

      /// <summary>
      /// Конструктор коллекции автоматического соотнесения объектов из последовательности источников в коллекции адресатов.
      /// </summary>
      /// <param name="updater">Обновитель. Ссылка на метод, который производит изменение объекта адресата. При его отсутствии будет применен внутренний обработчик, который изменит только ключевые поля, но не затронет описательные поля.</param>
      private AutoMapCollection(Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1, Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2, Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3, Func<TS, TK4> sourceKeyGetter4, Func<TE, TK4> targetKeyGetter4,
         Func<TS, TE, TE> updater, IComparer<TK1> comparer1, IComparer<TK2> comparer2, IComparer<TK3> comparer3, IComparer<TK4> comparer4)
      {
         // Getters, updater and comparers are stored as given and are never checked here; each one
         // is called on every add and search.
         _SourceKeyGetter1 = sourceKeyGetter1; _TargetKeyGetter1 = targetKeyGetter1; _SourceKeyGetter2 = sourceKeyGetter2; _TargetKeyGetter2 = targetKeyGetter2;
         _SourceKeyGetter3 = sourceKeyGetter3; _TargetKeyGetter3 = targetKeyGetter3; _SourceKeyGetter4 = sourceKeyGetter4; _TargetKeyGetter4 = targetKeyGetter4; _Updater = updater;
         _Comparer1 = comparer1; _Comparer2 = comparer2; _Comparer3 = comparer3; _Comparer4 = comparer4;
      }




      /// <summary>Сравнение последовательности ключевых полей объекта с указанной позицией коллекции с эталоном на 4 ключевых поля.</summary>
      /// <param name="index">Позиция сравниваемого объекта в коллекции.</param>
      /// <param name="key1">Ключ-эталон из 1-го поля.</param>
      /// <param name="key2">Ключ-эталон из 2-го поля.</param>
      /// <param name="key3">Ключ-эталон из 3-го поля.</param>
      /// <param name="key4">Ключ-эталон из 4-го поля.</param>
      /// <returns>Код сравнения (аналогичен B.Compare()). </returns>
      /// <since>5/926/6*</since>
      private int Compare(int index, TK1 key1, TK2 key2, TK3 key3, TK4 key4)
      {
         var entity = this[index];
         // Keys are compared lexicographically: a later key is only looked at when every earlier
         // key is equal, so (1,9,0,0) sorts before (2,0,0,0).
         var result = _Comparer1.Compare(_TargetKeyGetter1(entity), key1);
         if (result == 0)
         {
            result = _Comparer2.Compare(_TargetKeyGetter2(entity), key2);
            if (result == 0)
            {
               result = _Comparer3.Compare(_TargetKeyGetter3(entity), key3);
               if (result == 0)
                  result = _Comparer4.Compare(_TargetKeyGetter4(entity), key4);
            }
         }
         return result;
      }
      /// <summary>Поиск сущности с указанными ключевыми полями.</summary>
      /// <param name="key1">Ключ из 1-го поля.</param>
      /// <param name="key2">Ключ из 2-го поля.</param>
      /// <param name="index">Позиция найденной сущности или позиция для её вставки, если сущность не найдена.</param>
      /// <returns>Если True - поиск успешен, и index - позиция найденной сущности. False, если нет ни одной сущности с этими ключевыми полями.</returns>
      /// <since>3/445/3</since>
      private bool Find(TK1 key1, TK2 key2, TK3 key3, TK4 key4, out int index)
      {
         // Binary search over the list, which is kept sorted by the four keys compared in order 1,
         // 2, 3, 4. On a miss the returned index is where the key must be inserted to keep that
         // order.
         int l = 0, h = Count - 1;
         while (l <= h)
         {
            // Compare reports the stored entity against the probe keys, so a negative result means
            // the entity sorts before the probe and the search moves right.
            int i = (l + h) >> 1, v = Compare(i, key1, key2, key3, key4);
            if (v == 0)
            {
               index = i;
               return true;
            }
            if (v < 0)
               l = i + 1;
            else
               h = i - 1;
         }
         // When the loop ends, l is the first position whose keys are greater than the probe. For
         // stored keys (1,5), (2,0), (4,1) and probe (3,0), l ends at 2, between (2,0) and (4,1).
         // On an empty collection h starts at -1, the loop never runs and the index is 0.
         index = l;
         return false;
      }


      /// <summary>Добавление объекта-источника в коллекцию.</summary>
      /// <param name="source">Объект-источник для соотнесения.</param>
      /// <returns>Адресат c новым значением, если изменён.</returns>
      /// <remarks>Для добавления объекта необходимо отыскать соответствующий зявленным критериям равенства объект-адресата в коллекции. Если не найден, то в коллекцию будет добавлен объект созданный конструктором.</remarks>
      ///<since>2/15/?</since>
      public TE Add(TS source)
      {
         // All four source keys are read once here, before the search, so each key getter runs
         // exactly once per added source object.
         var key1 = _SourceKeyGetter1.Invoke(source);
         var key2 = _SourceKeyGetter2.Invoke(source);
         var key3 = _SourceKeyGetter3.Invoke(source);
         var key4 = _SourceKeyGetter4.Invoke(source);

         // The updater must give the target entity the same four keys as the source. Otherwise the
         // entity lands at a position that does not match its keys and later binary searches can
         // miss it.
         if (Find(key1, key2, key3, key4, out var index))
         {
            // On a match the updater gets the existing entity and may change it in place or return
            // a replacement. A null result leaves the stored entity at that position untouched,
            // and null is still returned to the caller.
            var entity = _Updater(source, this[index]);
            if (entity != null)
               this[index] = entity;
            return entity;
         }
         else
         {
            // On a miss the updater gets default(TE) and must build the entity itself. A null
            // result means nothing is inserted, so the updater can skip a source object this way.
            var entity = _Updater(source, default);
            if (entity != null)
               Insert(index, entity);
            return entity;
         }
      }
      /// <summary>Добавление всех новых объектов в коллекцию.</summary>
      /// <param name="sources">Объекты для добавления или обновления.</param>
      /// <remarks>Процесс добавления или обновления осуществляется независимо для каждого из объектов из перечня.
      /// Таким образом, перечень может содержать объекты как с уже имеющимися чем-то ключом, как и с новыми ключами.</remarks>
      /// <since>2/15/?*</since>
      public void AddRange(IEnumerable<TS> sources)
      { foreach (var source in sources) Add(source); }
      /// <summary>
      /// Добавить любой объект из синхронизируемого перечня в коллекцию.
      /// </summary>
      /// <param name="source">Перечень объектов.</param>
      public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> Create(IEnumerable<TS> source,
         Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1, Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2, Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3, Func<TS, TK4> sourceKeyGetter4, Func<TE, TK4> targetKeyGetter4,
         Func<TS, TE, TE> updater, IComparer<TK1> comparer1, IComparer<TK2> comparer2, IComparer<TK3> comparer3, IComparer<TK4> comparer4)
      {
         // The collection starts empty and is filled through AddRange, so every source object goes
         // through the same find-then-update-or-insert path.
         var result = new AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>(sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, sourceKeyGetter4, targetKeyGetter4, updater, comparer1, comparer2, comparer3, comparer4);
         // Source objects are added one by one in enumeration order. Two source objects with equal
         // keys map to one entity, and the one met later is the last to be passed to the updater.
         result.AddRange(source);
         return result;
      }
   }
   #endregion

   #region OrderedCollection
   //==========================================================
   /// <summary>Коллекция объектов, оценочные коэффициенты которых попадают в какой-то определённый класс эквивалентности.
   /// <para>Коллекции-классы эквивалентности, как правило, образуются при пересечении двух множителей, каждый из которых в отдельности определяет коллекцию, а пересечение обоих - класс эквивалентности.</para>
   /// <para>Наличие в коллекции одинаковых объектов, попадающих в разные классы эквивалентности, недопустимо.</para></summary>
   /// <typeparam name="T">Тип содержимого списка.</typeparam>
   /// <since>4/321/2</since>
   private sealed class OrderedCollection<TE, TK> : ICollection<TE, TK>
   {
      /// <summary>
      /// The key of a stored entity is always recomputed through this function. If an entity's key
      /// changes while it is in the list, the sort order no longer matches and Find can give wrong
      /// answers.
      /// </summary>
      private readonly Func<TE, TK> _Evaluation;
      private readonly Func<TK, TE> _Creation;
      private readonly IComparer<TK> _Comparer;
      /// <summary>
      /// The list is the only storage and is kept in ascending key order at all times. Every insert
      /// goes to a position returned by Find.
      /// </summary>
      private readonly List<TE> _List = new List<TE>();






      /// <summary>Создание нового списка с заданным ключом-эталоном.</summary>
      /// <param name="v">Коэффициент создаваемого списка (ключ).</param>
      /// <since>3/875/2</since>
      public OrderedCollection(Func<TE, TK> evaluation, Func<TK, TE> creation, IComparer<TK> comparer)
      { _Evaluation = evaluation; _Creation = creation; _Comparer = comparer; }






      /// <summary>Сравнение объекта из указанной позиции в списке с объектом-эталоном по параметру оценки.</summary>
      /// <param name="index">Индекс сравниваемого объекта.</param>
      /// <param name="v">Значение коэффициента объекта-образца.</param>
      /// <returns>0 - такое же значение коэффициента, как и в объекте-образце; &lt;0 - данное значение коэффициента меньше, чем в образце; &gt;0 - данное значение коэффициента больше, чем в образце.</returns>
      /// <since>3/866/5</since>
      private int Compare(int index, TK v)
      { return _Comparer.Compare(_Evaluation(_List[index]), v); }
      /// <summary>Двоичный поиск позиции объекта с заданным ключом.</summary>
      /// <param name="pv">Ключ искомого объекта.</param>
      /// <param name="index">Позиция найденного объекта или позиция для вставки, если объект не найден.</param>
      /// <returns>True, если объект найден, иначе False.</returns>
      /// <since>4/242/3</since>
      private bool Find(TK pv, out int index)
      {
         // Внимание! В любом случае взвращаемая позиция должна быть верной для целей прямой вставки объекта в коллекцию!!!
         int l = 0, h = _List.Count - 1;
         // Same binary search as the multi-key variants, over a single key. On a miss the index l
         // is the insertion point that keeps the list sorted, and 0 for an empty list.
         while (l <= h)
         {
            // A negative result means the stored entity's key is below the probe, so the lower
            // bound moves past i.
            int i = (l + h) >> 1, g = Compare(i, pv);
            if (g == 0)
            {
               index = i;
               return true;
            }
            if (g < 0)
               l = i + 1;
            else
               h = i - 1;
         }
         // Example: keys 10, 20, 30 and probe 25 end with l = 2, so 25 goes in before 30.
         index = l;
         return false;
      }






      /// <summary>Добавление объекта в коллекцию, если объекта с таким же ключом в ней нет.</summary>
      /// <param name="entity">Целевой объект для работы.</param>
      /// <since>4/681/4</since>
      public void Add(TE entity)
      { if (!Find(_Evaluation(entity), out var pos)) _List.Insert(pos, entity); }
      /// <summary>Удаление объекта, равного указанному.</summary>
      /// <param name="entity">Объект-эталон для сопоставления.</param>
      /// <returns>True - объект удалён. False - объекта нет в коллекции.</returns>
      /// <since>4/757/2</since>
      public bool Remove(TE entity)
      {
         // Removal matches by key, not by reference: any stored entity with the same key is
         // removed, even if it is another object.
         if (Find(_Evaluation(entity), out var pos))
         {
            _List.RemoveAt(pos);
            return true;
         }
         else
            return false;
      }
      /// <summary>Добавление объекта по ключу (если таковой отсутствует, будет создан (если определен конструктор)).</summary>
      /// <param name="key">Ключ объекта.</param>
      /// <since>4/757/2</since>
      public TE Add(TK key)
      {
         // Returns the stored entity if the key exists. Otherwise a new one is created and
         // inserted only when a creation function was given.
         if (Find(key, out var pos))
            return _List[pos];
         else
         {
            // With no creation function the result is default(TE) and the collection is left
            // unchanged, so callers must handle a null return for reference types.
            var result = default(TE);
            if (_Creation != null)
            {
               result = _Creation(key);
               // The created entity is inserted at the position found for the key argument. Its
               // own evaluated key must equal that key, or the list order breaks.
               _List.Insert(pos, result);
            }
            return result;
         }
      }
      /// <summary>Попытка доступа к объекту по ключу, при попытной не отыскании его в коллекции, создание.</summary>
      /// <param name="key">Ключ объекта-объекта.</param>
      /// <param name="entity">Искомый объект. Если такого объекта не становится вследствие какой-либо причины, то null.</param>
      /// <returns>True, если необходимый объект достигнут, и False, если провалились.</returns>
      /// <since>4/757/2</since>
      public bool TryGet(TK key, out TE entity)
      {
         // A miss is not only a failed lookup: when a creation function is set it calls it and, if
         // that returns non-null, inserts the new entity and reports true.
         if (Find(key, out var pos)) { entity = _List[pos]; return true; }
         else
         {
            if (_Creation == null) { entity = default; return false; }
            entity = _Creation(key);
            // A null from the creation function leaves the collection unchanged and gives false
            // with entity set to null.
            if (entity != null) { _List.Insert(pos, entity); return true; }
            else return false;
         }
      }
      /// <summary>Удаление объекта по ключу.</summary>
      /// <param name="key">Ключ объекта-объекта.</param>
      /// <returns>True - объект удалён. False - объекта нет в коллекции.</returns>
      /// <since>4/279/1</since>
      public bool Remove(TK key)
      { if (Find(key, out var pos)) { _List.RemoveAt(pos); return true; } else return false; }
      /// <summary>Попытка удаления объекта с этим ключом из коллекции с одновременной выдачей удалённого объекта.</summary>
      /// <param name="key">Ключ объекта-объекта.</param>
      /// <param name="entity">Выдаваемый удалённый объект. Выдача null означает отсутствие объекта с таким ключом в коллекции.</param>
      /// <returns>True, если удаление успешно, и False, если неуспешно.</returns>
      /// <since>4/686/1</since>
      public bool TryRemove(TK key, out TE entity)
      { 
         // The entity is read before RemoveAt, because after removal that position holds the next
         // element.
         if (Find(key, out var pos)) 
         { 
            entity = _List[pos]; 
            _List.RemoveAt(pos); 
            return true; 
         } 
         else 
         { entity = default; return false; } 
      }






      /// <summary>Получение объекта с указанным коэффициентом.</summary>
      /// <param name="v">Требуемый коэффициент.</param>
      /// <returns>Объект с установленным коэффициентом, если он существует, иначе значение по умолчанию для TE.</returns>
      /// <since>3/746/2</since>
      public TE this[TK v]
      { get => Find(v, out var pos) ? _List[pos] : default; }






      /// <summary>Количество объектов в коллекции.</summary>
      public int Count => _List.Count;
      /// <summary>Коллекция может быть изменена.</summary>
      public bool IsReadOnly => false;
      /// <summary>Коллекция пуста.</summary>
      public bool IsEmpty => _List.Count == 0;






      /// <summary>Проверка определённого объекта на принадлежность множеству.</summary>
      /// <param name="entity">Объект для проверки.</param>
      /// <returns>True, если объект входит и False, если нет.</returns>
      /// <since>3/639/2</since>
      public bool Contains(TE entity)
      { if (Find(_Evaluation(entity), out _)) return true; else return false; }
      /// <summary>Удаление всех элементов списка.</summary>
      /// <since>4/397/1</since>
      public void Clear()
      { _List.Clear(); }
      /// <summary>Копирование элементов списка в массив.</summary>
      /// <param name="array">Массив для копирования.</param>
      /// <param name="arrayIndex">Номер первого элемента массива, куда копировать элементы списка.</param>
      /// <since>3/815/4</since>
      public void CopyTo(TE[] array, int arrayIndex)
      { _List.CopyTo(array, arrayIndex); }
      /// <summary>Получить итератор данной коллекции.</summary>
      /// <since>4/594/1*</since>
      public System.Collections.Generic.IEnumerator<TE> GetEnumerator() => _List.GetEnumerator();
      /// <summary>
      /// Both enumerators iterate the inner list in sorted order. Changing the collection during
      /// enumeration makes the List enumerator throw.
      /// </summary>
      System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => _List.GetEnumerator();
   }
   //==========================================================
   /// <summary>Коллекция объектов, оценочные коэффициенты которых попадают в какой-то определённый класс эквивалентности.
   /// <para>Коллекции-классы эквивалентности, как правило, образуются при пересечении двух множителей, каждый из которых в отдельности определяет коллекцию, а пересечение обоих - класс эквивалентности.</para>
   /// <para>Наличие в коллекции одинаковых объектов, попадающих в разные классы эквивалентности, недопустимо.</para></summary>
   /// <typeparam name="T">Тип содержимого списка.</typeparam>
   /// <since>4/321/2</since>
   private sealed class OrderedCollection<TE, TK1, TK2> : ICollection<TE, TK1, TK2>
   {
      private readonly Func<TE, TK1> _Eval1;
      private readonly Func<TE, TK2> _Eval2;
      private readonly Func<TK1, TK2, TE> _Creation;
      private readonly IComparer<TK1> _Comparer1;
      private readonly IComparer<TK2> _Comparer2;
      /// <summary>
      /// Kept sorted by the first key, then by the second key among equal first keys.
      /// </summary>
      private readonly List<TE> _List = new List<TE>();






      /// <summary>Создание нового списка с заданным ключом-эталоном.</summary>
      /// <param name="v">Коэффициент создаваемого списка (ключ).</param>
      /// <since>3/875/2</since>
      public OrderedCollection(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TK1, TK2, TE> creation, IComparer<TK1> comparer1, IComparer<TK2> comparer2)
      { _Eval1 = eval1; _Eval2 = eval2; _Creation = creation; _Comparer1 = comparer1; _Comparer2 = comparer2; }






      /// <summary>Сравнение объекта из указанной позиции в списке с объектом-эталоном по значению всех ключевых полей.</summary>
      /// <param name="index">Индекс сравниваемого объекта.</param>
      /// <param name="v1">Значение первого коэффициента объекта-образца.</param>
      /// <param name="v2">Значение второго коэффициента объекта-образца.</param>
      /// <returns>0 - такое же значение коэффициента, как и в объекте-образце; &lt;0 - данное значение коэффициента меньше, чем в образце; &gt;0 - данное значение коэффициента больше, чем в образце.</returns>
      /// <since>3/866/5</since>
      private int Compare(int index, TK1 v1, TK2 v2)
      {
         // The second key is only compared when the first keys are equal.
         var entity = _List[index];
         int c;
         if ((c = _Comparer1.Compare(_Eval1(entity), v1)) != 0)
            return c;
         else
            return _Comparer2.Compare(_Eval2(entity), v2);
      }
      /// <summary>Двоичный поиск позиции объекта с заданными ключевыми полями.</summary>
      /// <param name="v1">Значение первого ключевого поля.</param>
      /// <param name="v2">Значение второго ключевого поля.</param>
      /// <param name="index">Позиция найденного объекта или позиция для вставки, если объект не найден.</param>
      /// <returns>True, если объект найден, иначе False.</returns>
      /// <since>4/242/3</since>
      private bool Find(TK1 v1, TK2 v2, out int index)
      {
         // Внимание! В любом случае взвращаемая позиция должна быть верной для целей прямой вставки объекта в коллекцию!!!
         int l = 0, h = _List.Count - 1;
         // On a miss l is the insertion point. For stored keys (1,a), (1,c), (2,a) and probe
         // (1,b), l ends at 1.
         while (l <= h)
         {
            int i = (l + h) >> 1, g = Compare(i, v1, v2);
            if (g == 0)
            {
               index = i;
               return true;
            }
            if (g < 0)
               l = i + 1;
            else
               h = i - 1;
         }
         // On an empty list the loop does not run and 0 is returned.
         index = l;
         return false;
      }






      /// <summary>Количество объектов в коллекции.</summary>
      public int Count => _List.Count;
      /// <summary>Коллекция может быть изменена.</summary>
      public bool IsReadOnly => false;
      /// <summary>Коллекция пуста.</summary>
      public bool IsEmpty => _List.Count == 0;

      /// <summary>Получение объекта с указанными ключевыми полями.</summary>
      /// <param name="v1">Значение 1-го ключевого поля.</param>
      /// <param name="v1">Значение 2-го ключевого поля.</param>
      /// <returns>Объект с установленными ключевыми полями, если он существует, иначе значение по умолчанию для T.</returns>
      /// <since>4/141/3</since>
      public TE this[TK1 key1, TK2 key2]
      { get => Find(key1, key2, out var pos) ? _List[pos] : default; }



      /// <summary>Добавление объекта в коллекцию на позицию, имеющую соответствующие ключевые значения.</summary>
      /// <param name="entity">Объект для добавления.</param>
      /// <since>3/851/2</since>
      public void Add(TE entity)
      { if (!Find(_Eval1(entity), _Eval2(entity), out var pos)) _List.Insert(pos, entity); }
      /// <summary>Получение объекта из коллекции на позицию, имеющую соответствующие ключевые значения или создание нового объекта, если такого объекта в коллекции нет, и добавление новосозданного объекта в коллекцию.</summary>
      /// <param name="key1">Первый ключ объекта.</param>
      /// <param name="key2">Второй ключ объекта.</param>
      /// <since>3/851/2</since>
      public TE Add(TK1 key1, TK2 key2)
      {
         // Returns the existing entity if both keys match. Otherwise it creates and inserts one
         // only when a creation function is set.
         if (Find(key1, key2, out var pos))
            return _List[pos];
         else
         {
            var entity = default(TE);
            if (_Creation != null)
            {
               entity = _Creation(key1, key2);
               // The created entity must evaluate to key1 and key2, because it is placed at their
               // sorted position.
               _List.Insert(pos, entity);
            }
            // Without a creation function this is default(TE) and nothing is inserted.
            return entity;
         }
      }
      /// <summary>Удаление объекта с указанными ключевыми полями.</summary>
      /// <param name="key1">Эталонное значение первого ключа.</param>
      /// <param name="key1">Эталонное значение второго ключа.</param>
      /// <returns>True - объект удалён. False - объекта нет в коллекции.</returns>
      /// <since>4/174/2</since>
      public bool Remove(TK1 key1, TK2 key2)
      { if (Find(key1, key2, out var pos)) { _List.RemoveAt(pos); return true; } else return false; }
      /// <summary>Попытка удаления объекта с этими ключевыми полями из коллекции с одновременной выдачей удалённого объекта.</summary>
      /// <param name="key1">Первый ключ объекта-объекта.</param>
      /// <param name="key2">Второй ключ объекта-объекта.</param>
      /// <param name="entity">Выдаваемый удалённый объект. Выдача null означает отсутствие объекта с таким ключом в коллекции.</param>
      /// <returns>True, если удаление успешно, и False, если неуспешно.</returns>
      /// <since>4/721/2</since>
      public bool TryRemove(TK1 key1, TK2 key2, out TE entity)
      { 
         if (Find(key1, key2, out var pos)) 
         {
            // Read before RemoveAt, since removal shifts later elements down.
            entity = _List[pos];
            _List.RemoveAt(pos);
            return true; 
         }
         else 
         { 
            entity = default; return false; 
         } 
      }
      /// <summary>Попытка доступа к объекту по ключу, при попытной не отыскании его в коллекции, создание.</summary>
      /// <param name="key1">Первый ключ объекта-объекта.</param>
      /// <param name="key2">Второй ключ объекта-объекта.</param>
      /// <param name="result">Искомый объект. Если такого объекта не становится вследствие какой-либо причины, то null.</param>
      /// <returns>True, если необходимый объект достигнут, и False, если провалились.</returns>
      /// <since>4/757/2</since>
      public bool TryGet(TK1 key1, TK2 key2, out TE result)
      {
         // On a miss this calls the creation function, if set, and inserts the result. Only a
         // null result or no function gives false.
         if (Find(key1, key2, out var pos)) { result = _List[pos]; return true; }
         else
         {
            if (_Creation == null) { result = default; return false; }
            result = _Creation(key1, key2);
            if (result != null) { _List.Insert(pos, result); return true; }
            else return false;
         }
      }






      /// <summary>Удаление всех элементов списка.</summary>
      /// <since>4/397/1</since>
      public void Clear()
      { _List.Clear(); }
      /// <summary>Проверка определённого объекта на принадлежность множеству.</summary>
      /// <param name="item">Объект для проверки.</param>
      /// <returns>True, если объект входит и False, если нет. Для корректного результата должны быть правильно заданы параметры1/2Value.</returns>
      /// <since>3/639/2</since>
      public bool Contains(TE item)
      { if (Find(_Eval1(item), _Eval2(item), out _)) return true; else return false; }
      /// <summary>Копирование элементов списка в массив.</summary>
      /// <param name="array">Массив для копирования.</param>
      /// <param name="arrayIndex">Номер первого элемента массива, куда копировать элементы списка.</param>
      /// <since>3/815/4</since>
      public void CopyTo(TE[] array, int arrayIndex)
      { _List.CopyTo(array, arrayIndex); }
      /// <summary>Удаление объекта, равного указанному.</summary>
      /// <param name="item">Объект-эталон для сопоставления.</param>
      /// <returns>True - объект удалён. False - объекта нет в коллекции.</returns>
      /// <since>4/681/4</since>
      public bool Remove(TE item)
      {
         // Matches by both evaluated keys, not by reference.
         if (Find(_Eval1(item), _Eval2(item), out var pos))
         {
            _List.RemoveAt(pos);
            return true;
         }
         else
            return false;
      }
      /// <summary>Получить итератор данной коллекции.</summary>
      /// <returns>Итератор для перебора элементов коллекции.</returns>
      /// <since>4/594/1</since>
      public System.Collections.Generic.IEnumerator<TE> GetEnumerator() => _List.GetEnumerator();
      /// <summary>
      /// Enumeration follows sorted key order; modifying the collection while enumerating makes the
      /// List enumerator throw.
      /// </summary>
      System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => _List.GetEnumerator();
   }
   //==========================================================
   /// <summary>Коллекция объектов, оценочные коэффициенты которых попадают в какой-то определённый класс эквивалентности.
   /// <para>Коллекции-классы эквивалентности, как правило, образуются при пересечении двух множителей, каждый из которых в отдельности определяет коллекцию, а пересечение обоих - класс эквивалентности.</para>
   /// <para>Наличие в коллекции одинаковых объектов, попадающих в разные классы эквивалентности, недопустимо.</para></summary>
   /// <typeparam name="T">Тип содержимого списка.</typeparam>
   /// <since>4/321/2</since>
   private sealed class OrderedCollection<TE, TK1, TK2, TK3> : ICollection<TE, TK1, TK2, TK3>
   {
      private readonly Func<TE, TK1> _Eval1;
      private readonly Func<TE, TK2> _Eval2;
      private readonly Func<TE, TK3> _Eval3;
      private readonly Func<TK1, TK2, TK3, TE> _Creation;
      private readonly IComparer<TK1> _Comparer1;
      private readonly IComparer<TK2> _Comparer2;
      private readonly IComparer<TK3> _Comparer3;
      /// <summary>
      /// Kept sorted by key 1, then key 2, then key 3.
      /// </summary>
      private readonly List<TE> _List = new List<TE>();






      /// <summary>Создание нового списка с заданным ключом-эталоном.</summary>
      /// <param name="v">Коэффициент создаваемого списка (ключ).</param>
      /// <since>3/875/2</since>
      public OrderedCollection(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TK1, TK2, TK3, TE> creation, IComparer<TK1> comparer1, IComparer<TK2> comparer2, IComparer<TK3> comparer3)
      { _Eval1 = eval1; _Eval2 = eval2; _Eval3 = eval3; _Creation = creation; _Comparer1 = comparer1; _Comparer2 = comparer2; _Comparer3 = comparer3; }






      /// <summary>Сравнение объекта из указанной позиции в списке с объектом-эталоном по значению всех ключевых полей.</summary>
      /// <param name="index">Индекс сравниваемого объекта.</param>
      /// <param name="v1">Значение первого коэффициента объекта-образца.</param>
      /// <param name="v2">Значение второго коэффициента объекта-образца.</param>
      /// <returns>0 - такое же значение коэффициента, как и в объекте-образце; &lt;0 - данное значение коэффициента меньше, чем в образце; &gt;0 - данное значение коэффициента больше, чем в образце.</returns>
      /// <since>3/866/5</since>
      private int Compare(int index, TK1 v1, TK2 v2, TK3 v3)
      {
         var entity = _List[index];
         int result;
         // Later keys break ties only: key 2 is compared when key 1 is equal, and key 3 when both
         // are equal.
         if ((result = _Comparer1.Compare(_Eval1(entity), v1)) != 0)
            return result;
         else
            if ((result = _Comparer2.Compare(_Eval2(entity), v2)) != 0)
               return result;
            else
               return _Comparer3.Compare(_Eval3(entity), v3);
      }
      /// <summary>Двоичный поиск позиции объекта с заданными ключевыми полями.</summary>
      /// <param name="v1">Значение первого ключевого поля.</param>
      /// <param name="v2">Значение второго ключевого поля.</param>
      /// <param name="v3">Значение третьего ключевого поля.</param>
      /// <param name="index">Позиция найденного объекта или позиция для вставки, если объект не найден.</param>
      /// <returns>True, если объект найден, иначе False.</returns>
      /// <since>4/242/3</since>
      private bool Find(TK1 v1, TK2 v2, TK3 v3, out int index)
      {
         // Внимание! В любом случае взвращаемая позиция должна быть верной для целей прямой вставки объекта в коллекцию!!!
         int l = 0, h = _List.Count - 1;
         // On a miss l is the insertion point for the three-key probe, and 0 for an empty list.
         while (l <= h)
         {
            int i = (l + h) >> 1, g = Compare(i, v1, v2, v3);
            if (g == 0)
            {
               index = i;
               return true;
            }
            if (g < 0)
               l = i + 1;
            else
               h = i - 1;
         }
         // Example: stored (1,1,1), (1,2,0) and probe (1,1,5) give l = 1.
         index = l;
         return false;
      }






      /// <summary>Количество объектов в коллекции.</summary>
      public int Count => _List.Count;
      /// <summary>Коллекция может быть изменена.</summary>
      public bool IsReadOnly => false;
      /// <summary>Коллекция пуста.</summary>
      public bool IsEmpty => _List.Count == 0;


      /// <summary>Получение объекта с указанными ключевыми полями.</summary>
      /// <param name="v1">Значение 1-го ключевого поля.</param>
      /// <param name="v2">Значение 2-го ключевого поля.</param>
      /// <param name="v3">Значение 3-го ключевого поля.</param>
      /// <returns>Объект с установленными ключевыми полями, если он существует, иначе значение по умолчанию для T.</returns>
      /// <since>4/141/3</since>
      public TE this[TK1 key1, TK2 key2, TK3 key3]
      { get => Find(key1, key2, key3, out var pos) ? _List[pos] : default; }



      /// <summary>Добавление объекта в коллекцию на позицию, имеющую соответствующие ключевые значения.</summary>
      /// <param name="entity">Объект для добавления.</param>
      /// <since>3/851/2</since>
      public void Add(TE entity)
      { if (!Find(_Eval1(entity), _Eval2(entity), _Eval3(entity), out var pos)) _List.Insert(pos, entity); }
      /// <summary>Получение объекта из коллекции на позицию, имеющую соответствующие ключевые значения или создание нового объекта, если такого объекта в коллекции нет, и добавление новосозданного объекта в коллекцию.</summary>
      /// <param name="key1">Первый ключ объекта.</param>
      /// <param name="key2">Второй ключ объекта.</param>
      /// <param name="key3">Третий ключ объекта.</param>
      /// <since>3/851/2</since>
      public TE Add(TK1 key1, TK2 key2, TK3 key3)
      {
         // Returns the existing entity, or creates and inserts one only when a creation function
         // is set.
         if (Find(key1, key2, key3, out var pos))
            return _List[pos];
         else
         {
            var entity = default(TE);
            if (_Creation != null)
            {
               entity = _Creation(key1, key2, key3);
               // The created entity must evaluate to the three key arguments to keep the sorted
               // order.
               _List.Insert(pos, entity);
            }
            return entity;
         }
      }
      /// <summary>Удаление объекта с указанными ключевыми полями.</summary>
      /// <param name="key1">Эталонное значение первого ключа.</param>
      /// <param name="key1">Эталонное значение второго ключа.</param>
      /// <returns>True - объект удалён. False - объекта нет в коллекции.</returns>
      /// <since>4/174/2</since>
      public bool Remove(TK1 key1, TK2 key2, TK3 key3)
      { if (Find(key1, key2, key3, out var pos)) { _List.RemoveAt(pos); return true; } else return false; }
      /// <summary>Попытка удаления объекта с этими ключевыми полями из коллекции с одновременной выдачей удалённого объекта.</summary>
      /// <param name="key1">Первый ключ объекта-объекта.</param>
      /// <param name="key2">Второй ключ объекта-объекта.</param>
      /// <param name="entity">Выдаваемый удалённый объект. Выдача null означает отсутствие объекта с таким ключом в коллекции.</param>
      /// <returns>True, если удаление успешно, и False, если неуспешно.</returns>
      /// <since>4/721/2</since>
      public bool TryRemove(TK1 key1, TK2 key2, TK3 key3, out TE entity)
      { 
         if (Find(key1, key2, key3, out var pos)) 
         {
            // Read before RemoveAt, since removal shifts later elements down.
            entity = _List[pos];
            _List.RemoveAt(pos);
            return true; 
         } 
         else 
         {
            entity = default;
            return false; 
         } 
      }
      /// <summary>Попытка доступа к объекту по ключу, при попытной не отыскании его в коллекции, создание.</summary>
      /// <param name="key1">Первый ключ объекта-объекта.</param>
      /// <param name="key2">Второй ключ объекта-объекта.</param>
      /// <param name="result">Искомый объект. Если такого объекта не становится вследствие какой-либо причины, то null.</param>
      /// <returns>True, если необходимый объект достигнут, и False, если провалились.</returns>
      /// <since>4/757/2</since>
      public bool TryGet(TK1 key1, TK2 key2, TK3 key3, out TE result)
      {
         // Unlike the indexer, a miss here tries to create and insert an entity.
         if (Find(key1, key2, key3, out var pos))
         {
            result = _List[pos];
            return true;
         }
         else
         {
            if (_Creation == null) { result = default; return false; }
            result = _Creation(key1, key2, key3);
            // A null created value leaves the collection unchanged and returns false.
            if (result != null)
            { _List.Insert(pos, result); return true; }
            else
               return false;
         }
      }

      /// <summary>Удаление всех элементов списка.</summary>
      /// <since>4/397/1</since>
      public void Clear()
      { _List.Clear(); }
      /// <summary>Проверка определённого объекта на принадлежность множеству.</summary>
      /// <param name="item">Объект для проверки.</param>
      /// <returns>True, если объект входит и False, если нет. Для корректного результата должны быть правильно заданы параметры1/2Value.</returns>
      /// <since>3/639/2</since>
      public bool Contains(TE item)
      { if (Find(_Eval1(item), _Eval2(item), _Eval3(item), out _)) return true; else return false; }
      /// <summary>Копирование элементов списка в массив.</summary>
      /// <param name="array">Массив для копирования.</param>
      /// <param name="arrayIndex">Номер первого элемента массива, куда копировать элементы списка.</param>
      /// <since>3/815/4</since>
      public void CopyTo(TE[] array, int arrayIndex)
      { _List.CopyTo(array, arrayIndex); }
      /// <summary>Удаление объекта, равного указанному.</summary>
      /// <param name="item">Объект-эталон для сопоставления.</param>
      /// <returns>True - объект удалён. False - объекта нет в коллекции.</returns>
      /// <since>4/681/4</since>
      public bool Remove(TE item)
      {
         // Matches by the three evaluated keys, not by reference.
         if (Find(_Eval1(item), _Eval2(item), _Eval3(item), out var pos))
         {
            _List.RemoveAt(pos);
            return true;
         }
         else return false;
      }
      /// <summary>Получить итератор данной коллекции.</summary>
      /// <returns>Итератор для перебора элементов коллекции.</returns>
      /// <since>4/594/1</since>
      public System.Collections.Generic.IEnumerator<TE> GetEnumerator() => _List.GetEnumerator();
      System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => _List.GetEnumerator();
   }
   //==========================================================
   /// <summary>Коллекция объектов, оценочные коэффициенты которых попадают в какой-то определённый класс эквивалентности.
   /// <para>Коллекции-классы эквивалентности, как правило, образуются при пересечении двух множителей, каждый из которых в отдельности определяет коллекцию, а пересечение обоих - класс эквивалентности.</para>
   /// <para>Наличие в коллекции одинаковых объектов, попадающих в разные классы эквивалентности, недопустимо.</para></summary>
   /// <typeparam name="T">Тип содержимого списка.</typeparam>
   /// <since>4/321/2</since>
   private sealed class OrderedCollection<TE, TK1, TK2, TK3, TK4> : ICollection<TE, TK1, TK2, TK3, TK4>
   {
      private readonly Func<TE, TK1> _Eval1;
      private readonly Func<TE, TK2> _Eval2;
      private readonly Func<TE, TK3> _Eval3;
      private readonly Func<TE, TK4> _Eval4;
      private readonly Func<TK1, TK2, TK3, TK4, TE> _Creation;
      private readonly IComparer<TK1> _Comparer1;
      private readonly IComparer<TK2> _Comparer2;
      private readonly IComparer<TK3> _Comparer3;
      private readonly IComparer<TK4> _Comparer4;
      /// <summary>
      /// Kept sorted lexicographically by keys 1 to 4.
      /// </summary>
      private readonly List<TE> _List = new List<TE>();






      /// <summary>Создание нового списка с заданным ключом-эталоном.</summary>
      /// <param name="v">Коэффициент создаваемого списка (ключ).</param>
      /// <since>3/875/2</since>
      public OrderedCollection(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, IComparer<TK1> comparer1, IComparer<TK2> comparer2, IComparer<TK3> comparer3, IComparer<TK4> comparer4)
      { _Eval1 = eval1; _Eval2 = eval2; _Eval3 = eval3; _Eval4 = eval4; _Creation = creation; _Comparer1 = comparer1; _Comparer2 = comparer2; _Comparer3 = comparer3; _Comparer4 = comparer4; }






      /// <summary>Сравнение объекта из указанной позиции в списке с объектом-эталоном по значению всех ключевых полей.</summary>
      /// <param name="index">Индекс сравниваемого объекта.</param>
      /// <param name="v1">Значение первого коэффициента объекта-образца.</param>
      /// <param name="v2">Значение второго коэффициента объекта-образца.</param>
      /// <returns>0 - такое же значение коэффициента, как и в объекте-образце; &lt;0 - данное значение коэффициента меньше, чем в образце; &gt;0 - данное значение коэффициента больше, чем в образце.</returns>
      /// <since>3/866/5</since>
      private int Compare(int index, TK1 v1, TK2 v2, TK3 v3, TK4 v4)
      {
         var entity = _List[index];
         int result;
         // Each later comparer is consulted only when all earlier keys are equal.
         if ((result = _Comparer1.Compare(_Eval1(entity), v1)) != 0)
            return result;
         else
            if ((result = _Comparer2.Compare(_Eval2(entity), v2)) != 0)
            return result;
         else
               if ((result = _Comparer3.Compare(_Eval3(entity), v3)) != 0)
               return result;
            else
                  return _Comparer4.Compare(_Eval4(entity), v4);
      }
      /// <summary>Двоичный поиск позиции объекта с заданными ключевыми полями.</summary>
      /// <param name="v1">Значение первого ключевого поля.</param>
      /// <param name="v2">Значение второго ключевого поля.</param>
      /// <param name="v3">Значение третьего ключевого поля.</param>
      /// <param name="v4">Значение четвёртого ключевого поля.</param>
      /// <param name="index">Позиция найденного объекта или позиция для вставки, если объект не найден.</param>
      /// <returns>True, если объект найден, иначе False.</returns>
      /// <since>4/242/3</since>
      private bool Find(TK1 v1, TK2 v2, TK3 v3, TK4 v4, out int index)
      {
         // Внимание! В любом случае взвращаемая позиция должна быть верной для целей прямой вставки объекта в коллекцию!!!
         int l = 0, h = _List.Count - 1;
         // On a miss l is the insertion point for the four-key probe, and 0 for an empty list.
         while (l <= h)
         {
            int i = (l + h) >> 1, g = Compare(i, v1, v2, v3, v4);
            if (g == 0)
            {
               index = i;
               return true;
            }
            if (g < 0)
               l = i + 1;
            else
               h = i - 1;
         }
         // Example: stored (1,1,1,1), (1,1,2,0) and probe (1,1,1,7) give l = 1.
         index = l;
         return false;
      }






      /// <summary>Количество объектов в коллекции.</summary>
      public int Count => _List.Count;
      /// <summary>Коллекция может быть изменена.</summary>
      public bool IsReadOnly => false;
      /// <summary>Коллекция пуста.</summary>
      public bool IsEmpty => _List.Count == 0;

      /// <summary>Получение объекта с указанными ключевыми полями.</summary>
      /// <param name="v1">Значение 1-го ключевого поля.</param>
      /// <param name="v2">Значение 2-го ключевого поля.</param>
      /// <param name="v3">Значение 3-го ключевого поля.</param>
      /// <param name="v4">Значение 4-го ключевого поля.</param>
      /// <returns>Объект с установленными ключевыми полями, если он существует, иначе значение по умолчанию для T.</returns>
      /// <since>4/141/3</since>
      public TE this[TK1 key1, TK2 key2, TK3 key3, TK4 key4]
      { get => Find(key1, key2, key3, key4, out var pos) ? _List[pos] : default; }



      /// <summary>Добавление объекта в коллекцию на позицию, имеющую соответствующие ключевые значения.</summary>
      /// <param name="entity">Объект для добавления.</param>
      /// <since>3/851/2</since>
      public void Add(TE entity)
      { if (!Find(_Eval1(entity), _Eval2(entity), _Eval3(entity), _Eval4(entity), out var pos)) _List.Insert(pos, entity); }
      /// <summary>Получение объекта из коллекции на позицию, имеющую соответствующие ключевые значения или создание нового объекта, если такого объекта в коллекции нет, и добавление новосозданного объекта в коллекцию.</summary>
      /// <param name="key1">Первый ключ объекта.</param>
      /// <param name="key2">Второй ключ объекта.</param>
      /// <param name="key3">Третий ключ объекта.</param>
      /// <param name="key4">Четвёртый ключ объекта.</param>
      /// <since>3/851/2</since>
      public TE Add(TK1 key1, TK2 key2, TK3 key3, TK4 key4)
      {
         // Returns the existing entity, or creates and inserts one only when a creation function
         // is set.
         if (Find(key1, key2, key3, key4, out var pos))
            return _List[pos];
         else
         {
            var entity = default(TE);
            if (_Creation != null)
            {
               entity = _Creation(key1, key2, key3, key4);
               // The created entity must evaluate to the four key arguments to keep the sorted
               // order.
               _List.Insert(pos, entity);
            }
            return entity;
         }
      }
      /// <summary>Удаление объекта с указанными ключевыми полями.</summary>
      /// <param name="key1">Эталонное значение первого ключа.</param>
      /// <param name="key1">Эталонное значение второго ключа.</param>
      /// <returns>True - объект удалён. False - объекта нет в коллекции.</returns>
      /// <since>4/174/2</since>
      public bool Remove(TK1 key1, TK2 key2, TK3 key3, TK4 key4)
      { if (Find(key1, key2, key3, key4, out var pos)) { _List.RemoveAt(pos); return true; } else return false; }
      /// <summary>Попытка удаления объекта с этими ключевыми полями из коллекции с одновременной выдачей удалённого объекта.</summary>
      /// <param name="key1">Первый ключ объекта-объекта.</param>
      /// <param name="key2">Второй ключ объекта-объекта.</param>
      /// <param name="entity">Выдаваемый удалённый объект. Выдача null означает отсутствие объекта с таким ключом в коллекции.</param>
      /// <returns>True, если удаление успешно, и False, если неуспешно.</returns>
      /// <since>4/721/2</since>
      public bool TryRemove(TK1 key1, TK2 key2, TK3 key3, TK4 key4, out TE entity)
      {
         if (Find(key1, key2, key3, key4, out var pos))
         {
            // Read before RemoveAt, since removal shifts later elements down.
            entity = _List[pos];
            _List.RemoveAt(pos);
            return true;
         }
         else
         {
            entity = default;
            return false;
         }
      }
      /// <summary>Попытка доступа к объекту по ключу, при попытной не отыскании его в коллекции, создание.</summary>
      /// <param name="key1">Первый ключ объекта-объекта.</param>
      /// <param name="key2">Второй ключ объекта-объекта.</param>
      /// <param name="result">Искомый объект. Если такого объекта не становится вследствие какой-либо причины, то null.</param>
      /// <returns>True, если необходимый объект достигнут, и False, если провалились.</returns>
      /// <since>4/757/2</since>
      public bool TryGet(TK1 key1, TK2 key2, TK3 key3, TK4 key4, out TE result)
      {
         // A miss calls the creation function, and a non-null result is inserted at the found
         // position.
         if (Find(key1, key2, key3, key4, out var pos))
         {
            result = _List[pos];
            return true;
         }
         else
         {
            if (_Creation == null) { result = default; return false; }
            result = _Creation(key1, key2, key3, key4);
            if (result != null)
            { _List.Insert(pos, result); return true; }
            else return false;
         }
      }




      /// <summary>Удаление всех элементов списка.</summary>
      /// <since>4/397/1</since>
      public void Clear()
      { _List.Clear(); }
      /// <summary>Проверка определённого объекта на принадлежность множеству.</summary>
      /// <param name="item">Объект для проверки.</param>
      /// <returns>True, если объект входит и False, если нет. Для корректного результата должны быть правильно заданы параметры1/2Value.</returns>
      /// <since>3/639/2</since>
      public bool Contains(TE item)
      { if (Find(_Eval1(item), _Eval2(item), _Eval3(item), _Eval4(item), out _)) return true; else return false; }
      /// <summary>Копирование элементов списка в массив.</summary>
      /// <param name="array">Массив для копирования.</param>
      /// <param name="arrayIndex">Номер первого элемента массива, куда копировать элементы списка.</param>
      /// <since>3/815/4</since>
      public void CopyTo(TE[] array, int arrayIndex)
      { _List.CopyTo(array, arrayIndex); }
      /// <summary>Удаление объекта, равного указанному.</summary>
      /// <param name="item">Объект-эталон для сопоставления.</param>
      /// <returns>True - объект удалён. False - объекта нет в коллекции.</returns>
      /// <since>4/681/4</since>
      public bool Remove(TE item)
      {
         // Matches by the four evaluated keys, not by reference.
         if (Find(_Eval1(item), _Eval2(item), _Eval3(item), _Eval4(item), out var pos))
         { _List.RemoveAt(pos); return true; }
         else return false;
      }
      /// <summary>Получить итератор данной коллекции.</summary>
      /// <returns>Итератор для перебора элементов коллекции.</returns>
      /// <since>4/594/1</since>
      public System.Collections.Generic.IEnumerator<TE> GetEnumerator() => _List.GetEnumerator();
      System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => _List.GetEnumerator();
   }
   #endregion

   #region GeneralCollection
   //==========================================================
   /// <summary>Общая коллекция объектов обоих форматов.</summary>
   /// <typeparam name="T">Тип объекта.</typeparam>
   /// <typeparam name="TK">Тип идентификатора.</typeparam>
   private sealed class GeneralIdentifiedAndNamedCollection<T, TK> : IGeneralCollection<T, TK> where T : IIdentified<TK>, INamed where TK : struct, IComparable<TK>
   {
      /// <summary>
      /// Both inner collections hold the same objects: one indexed by id, the other by code. This
      /// class only reads them, so keeping them in step is up to whoever builds them.
      /// </summary>
      private readonly IdentifiedObjectCollection<T, TK> _List;
      private readonly NamedObjectCollection<T> _NamedList;

      /// <summary>Создание новой коллекции.</summary>
      public GeneralIdentifiedAndNamedCollection(IdentifiedObjectCollection<T, TK> list, NamedObjectCollection<T> namedList)
      { _List = list; _NamedList = namedList; }



      /// <summary>Получение объекта по целевому идентификатору.</summary>
      /// <param name="id">Идентификатор необходимого объекта.</param>
      /// <returns>Если он отыщется в коллекции, то этот объект. Иначе null.</returns>
      public T this[TK id] => _List[id];
      /// <summary>Получение объекта по целевому коду.</summary>
      /// <param name="code">Код необходимого объекта.</param>
      /// <returns>Если он отыщется в коллекции, то этот объект. Иначе null.</returns>
      public T this[string code] => _NamedList[code];


      /// <summary>Количество объектов в списке.</summary>
      /// <since>4/154/0</since>
      public int Count => _List.Count;
      //==================== ==========

      /// <summary>Получить итератор для обработки этой коллекции.</summary>
      /// <returns>Итератор для перебора элементов коллекции.</returns>
      /// <since>4/263/1</since>
      public System.Collections.Generic.IEnumerator<T> GetEnumerator() => _List.GetEnumerator();
      /// <summary>
      /// Enumeration and Count both come from the id-indexed collection.
      /// </summary>
      System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => _List.GetEnumerator();
   }
   //==========================================================
   /// <summary>Общая коллекция объектов обоих форматов.</summary>
   /// <typeparam name="T">Тип объекта.</typeparam>
   /// <typeparam name="TK">Тип идентификатора.</typeparam>
   private sealed class GeneralIdentifiedCollection<T, TK> : IGeneralCollection<T, TK> where T : IIdentified<TK> where TK : struct, IComparable<TK>
   {
      private readonly IdentifiedObjectCollection<T, TK> _List;
      /// <summary>
      /// Code lookup goes through Named&lt;T&gt; wrappers, and the wrapped object is unwrapped on
      /// return.
      /// </summary>
      private readonly NamedObjectCollection<Named<T>> _NamedList;
      /// <summary>Создание новой коллекции.</summary>
      public GeneralIdentifiedCollection(IdentifiedObjectCollection<T, TK> list, NamedObjectCollection<Named<T>> namedList)
      { _List = list; _NamedList = namedList; }

      /// <summary>Получение объекта по его идентификатору.</summary>
      /// <param name="id">Идентификатор объекта.</param>
      /// <returns>Если объект есть в коллекции, то объект. Иначе null.</returns>
      public T this[TK id] => _List[id];
      /// <summary>Получение объекта по его коду.</summary>
      /// <param name="code">Код объекта.</param>
      /// <returns>Если объект есть в коллекции, то объект. Иначе null.</returns>
      public T this[string code] => _NamedList[code] is Named<T> item ? item.Body : default;


      /// <summary>Количество объектов в коллекции.</summary>
      public int Count => _List.Count;
      //==================== ==========

      /// <summary>Получить итератор для работы с данной коллекцией.</summary>
      /// <returns>Итератор для перебора элементов коллекции.</returns>
      /// <since>4/507/2</since>
      public System.Collections.Generic.IEnumerator<T> GetEnumerator() => _List.GetEnumerator();
      /// <summary>
      /// Enumeration and Count come from the id-indexed collection, not the code wrappers.
      /// </summary>
      System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => _List.GetEnumerator();
   }
   /// <summary>Множество объектов в обоих форматах одновременно.</summary>
   /// <typeparam name="T">Тип объекта.</typeparam>
   /// <typeparam name="TK">Тип идентификатора объекта.</typeparam>
   private sealed class GeneralNamedCollection<T, TK> : IGeneralCollection<T, TK> where T : INamed where TK : struct, IComparable<TK>
   {
      /// <summary>
      /// Id lookup goes through Identified&lt;T, TK&gt; wrappers around the stored objects.
      /// </summary>
      private readonly IdentifiedObjectCollection<Identified<T, TK>, TK> _IdentifiedList;
      private readonly NamedObjectCollection<T> _List;

      /// <summary>Создание новой коллекции.</summary>
      public GeneralNamedCollection(IdentifiedObjectCollection<Identified<T, TK>, TK> identifiedList, NamedObjectCollection<T> list)
      { _IdentifiedList = identifiedList; _List = list; }

      /// <summary>Получение объекта по его идентификатору.</summary>
      /// <param name="id">Идентификатор объекта.</param>
      /// <returns>Если объект есть в коллекции, то объект. Иначе null.</returns>
      public T this[TK id] => _IdentifiedList[id] is Identified<T, TK> item ? item.Body : default;
      /// <summary>Получение объекта по его коду.</summary>
      /// <param name="code">Код объекта.</param>
      /// <returns>Если объект есть в коллекции, то объект. Иначе null.</returns>
      public T this[string code] => _List[code];


      /// <summary>Количество объектов в коллекции.</summary>
      public int Count => _List.Count;
      //==================== ==========

      /// <summary>Получить итератор для обработки этой коллекции.</summary>
      /// <returns>Итератор для перебора элементов коллекции.</returns>
      /// <since>4/263/1</since>
      public System.Collections.Generic.IEnumerator<T> GetEnumerator() => _List.GetEnumerator();
      /// <summary>
      /// Enumeration and Count come from the code-indexed collection.
      /// </summary>
      System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => _List.GetEnumerator();
   }
   /// <summary>Множество объектов в обоих форматах одновременно.</summary>
   /// <typeparam name="T">Тип объекта.</typeparam>
   /// <typeparam name="TK">Тип идентификатора объекта.</typeparam>
   private sealed class AnyGeneralCollection<T, TK> : IGeneralCollection<T, TK> where TK : struct, IComparable<TK>
   {
      /// <summary>
      /// Enumeration walks this sequence as given, while lookups use the two wrapper collections.
      /// </summary>
      private readonly IEnumerable<T> _List;
      private readonly IdentifiedObjectCollection<Identified<T, TK>, TK> _IdentifiedList;
      private readonly NamedObjectCollection<Named<T>> _NamedList;

      /// <summary>Создание новой коллекции.</summary>
      public AnyGeneralCollection(IEnumerable<T> list, IdentifiedObjectCollection<Identified<T, TK>, TK> identifiedList, NamedObjectCollection<Named<T>> namedList)
      { _List = list; _IdentifiedList = identifiedList; _NamedList = namedList; }



      /// <summary>Получение объекта по целевому идентификатору.</summary>
      /// <param name="id">Идентификатор необходимого объекта.</param>
      /// <returns>Если он отыщется в коллекции, то этот объект. Иначе null.</returns>
      public T this[TK id] => _IdentifiedList[id] is Identified<T, TK> item ? item.Body : default;
      /// <summary>Получение объекта по целевому коду.</summary>
      /// <param name="code">Код необходимого объекта.</param>
      /// <returns>Если он отыщется в коллекции, то этот объект. Иначе null.</returns>
      public T this[string code] => _NamedList[code] is Named<T> item ? item.Body : default;



      /// <summary>Количество объектов в списке.</summary>
      /// <since>4/154/0</since>
      public int Count => _IdentifiedList.Count;
      //==================== ==========

      /// <summary>Получить итератор для обработки этой коллекции.</summary>
      /// <returns>Итератор для перебора элементов коллекции.</returns>
      /// <since>4/263/1</since>
      public System.Collections.Generic.IEnumerator<T> GetEnumerator() => _List.GetEnumerator();
      System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => _List.GetEnumerator();
   }
   #endregion

   #region Grouping
   //==========================================================
   /// <summary>Базовая реализация класса аксиальной компоновки (Grouping).</summary>
   /// <since>4/676/?</since>
   private sealed partial class Grouping<TE, TK1, TK2> : IGrouping<TE, TK1, TK2>
   {
      /// <summary>
      /// Fields are readonly and are only set when an instance is constructed.
      /// </summary>
      private readonly int _Index;
      private readonly TK1 _Key1;
      private readonly TK2 _Key2;
      private readonly List<TE> _List;
   }
   #endregion
   }
}
