/*
 * An intrusive doubly linked list. Each element derives from MyNode<T> and carries its own
 * Previous, Next and isLinked, so adding and removing allocate nothing. Value points at the node
 * itself, so callers read .Value as they would on a LinkedListNode. isLinked catches misuse:
 * adding a linked node or removing an unlinked one logs an error but still goes ahead.
 */
using UnityEngine;

public class MyNode<T> where T : class {
  public T Previous;
  public T Next;
  public T Value; // Nodeの中身。キャストするのが面倒で作った。

  public bool isLinked; // リストで管理されているか
  public MyNode() {
    // this as T is non-null only when T is the node's own type, as with RuntimeWork :
    // MyNode<RuntimeWork>.
    Value = this as T;
  }
}

public class MyLinkedList<T> where T : MyNode<T>, new() {
  T top; // 先頭のNode
  T end; // 末尾のNode
  int _Count;

  public MyLinkedList() {

  }

  public int Count {
    get { return _Count; }
  }
  public T First {
    get { return top; }
  }
  public T Last {
    get { return end; }
  }

  // 末尾に追加
  public void AddLast( T work ) {
    if( work.isLinked ) {
      Debug.LogError( "すでに管理済みのNodeをリストに追加しました。" );
    }
    bool IsEmpty = ( end == null );
    if( !IsEmpty ) {
      end.Next = work;
    }
    if( IsEmpty ) {
      top = work;
    }
    work.Previous = end;
    work.Next = null;
    end = work;
    work.isLinked = true;
    _Count++;
  }

  // 指定のNodeを削除
  public void Remove( T work ) {
    if( work.isLinked == false ) {
      Debug.LogError( "管理されていないNodeをリストから削除しようとしました。" );
    }
    if( null != work.Previous ) {
      work.Previous.Next = work.Next;
    } else {
      top = work.Next;
    }
    if( null != work.Next ) {
      work.Next.Previous = work.Previous;
    } else {
      end = work.Previous;
    }
    work.isLinked = false;
    _Count--;
  }

  // クリア
  public void Clear() {
    // Clear walks the chain only to reset isLinked; each node's Previous and Next stay as they
    // were.
    T current = top;
    while( current != null ) {
      T next = current.Next;
      current.isLinked = false;
      current = next;
    }
    top = null;
    end = null;
    _Count = 0;
  }

  // リストの末尾から取り出し。取得とリストから削除を同時に行う。
  public T Pop() {
    // Pop takes from the tail, so together with AddLast the list behaves as a stack.
    T value = end;
    if( value != null ) {
      end = value.Previous;
      if( value.Previous != null ) {
        value.Previous.Next = null;
      } else {
        top = null;
      }
      value.isLinked = false;
      _Count--;
    }
    return value;
  }
}
