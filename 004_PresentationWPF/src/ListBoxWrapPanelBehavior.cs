using Microsoft.Xaml.Behaviors;
using Presentation.WPF.Extensions;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Threading;

namespace Presentation.WPF;

/// <summary>
/// Behavior de Blend para gerar informações que <see cref="ListBox"/> e <see cref="WrapPanel"/> juntas necessitam para funcionar
/// </summary>
public class ListBoxWrapPanelBehavior
    : Behavior<WrapPanel>
{
    #region Fields

    private ListBox listBox;
    private CompositeCollection compositeCollection;
    private INotifyCollectionChanged itemsSourceCollection;
    private CancellationTokenSource? cancellationTokenOnCalculation;
    private bool isCalculating = false;

    #endregion

    #region Methods

    /// <summary>
    /// On attach, subscription is deferred until the application is idle, so the parent ListBox can
    /// be found once the visual tree is built.
    /// </summary>
    protected override void OnAttached()
    {
        base.OnAttached();
        SubscribeToSizeChangeEventsInUIThread();
    }

    protected override void OnDetaching()
    {
        UnsubscribeToSizeChangeEvents();
        base.OnDetaching();
    }

    private void SubscribeToSizeChangeEventsInUIThread()
    {
        // ApplicationIdle priority runs the subscription after layout and loading work, when
        // FindParent can reach the ListBox above the panel.
        Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() =>
        {
            this.SubscribeToSizeChangeEvents();
        }));
    }

    private void SubscribeToSizeChangeEvents()
    {
        // When the panel has no ListBox ancestor, nothing is subscribed and the markers are never
        // computed.
        listBox = AssociatedObject.FindParent<ListBox>();
        if (listBox is not null)
        {
            SubscribeToItemsSourceChanges();
            SubscribeToSizeChanged();
        }
    }

    /// <summary>
    /// <see cref="ListBox"/> pode ter um dos seguintes itemsource:
    /// 1- <see cref="ObservableCollection{T}"/>
    /// 2- Uma coleção de <see cref="CollectionContainer"/> utilizando um <see cref="CompositeCollection"/>
    /// </summary>
    private void SubscribeToItemsSourceChanges()
    {
        // Existing item subscriptions are dropped first, so a repeated call does not attach the
        // handlers twice.
        this.UnsubscribeFromItemsSourceChanges();
        var itemsSource = listBox.ItemsSource;
        if (itemsSource is CompositeCollection compositeCollection1)
        {
            this.compositeCollection = compositeCollection1;
            SubscribeToInnerCollectionsChanged();
        }
        else if (itemsSource is INotifyCollectionChanged listBoxItemsCollectionsChanged)
        {
            this.itemsSourceCollection = listBoxItemsCollectionsChanged;
            this.SubscribeToItemsCollectionChanged();
        }
    }

    /// <summary>
    /// Only containers present now are subscribed; containers added to the CompositeCollection
    /// later are not watched.
    /// </summary>
    private void SubscribeToInnerCollectionsChanged()
    {
        // Inscreva-se na lista da CompositeCollection - sensor para alterações que venham altera-la
        foreach (var item in this.compositeCollection)
        {
            if (item is CollectionContainer collectionContainer)
            {
                if (collectionContainer.Collection is INotifyCollectionChanged itemsCollection)
                {
                    itemsCollection.CollectionChanged += OnInnerCollectionChanged;
                }
            }
        }
    }

    private void SubscribeToItemsCollectionChanged()
    {
        // Inscreva-se na lista ItemsSource do ListBox - sensor para alterações que venham altera-la
        this.itemsSourceCollection.CollectionChanged += OnItemsCollectionChanged;
    }

    private void SubscribeToSizeChanged()
    {
        // Inscreva-se no SizeChanged do WrapPanel - sensor para alterações que venham a alterar o tamanho.
        this.AssociatedObject.SizeChanged += this.OnSizeChanged;
    }

    private void UnsubscribeToSizeChangeEvents()
    {
        if (listBox is not null)
        {
            this.UnsubscribeFromItemsSourceChanges();
            this.UnsubscribeToSizeChanged();
        }

        CancelActiveCalculation();
    }

    private void UnsubscribeFromItemsSourceChanges()
    {
        this.UnsubscribeToInnerCollectionsChanged();
        this.UnsubscribeToItemsCollectionChanged();
    }

    private void UnsubscribeToInnerCollectionsChanged()
    {
        // Cancela a inscrição na lista da CompositeCollection
        if (compositeCollection is not null)
        {
            foreach (var item in compositeCollection)
            {
                if (item is CollectionContainer collectionContainer)
                {
                    if (collectionContainer.Collection is INotifyCollectionChanged itemsCollection)
                    {
                        itemsCollection.CollectionChanged -= OnInnerCollectionChanged;
                    }
                }
            }
            // Clearing the reference lets a later call skip this loop when nothing is subscribed.
            compositeCollection = null;
        }
    }

    private void UnsubscribeToItemsCollectionChanged()
    {
        if (itemsSourceCollection is not null)
        { 
            // Cancela a inscrição na lista ItemsSource do ListBox
            itemsSourceCollection.CollectionChanged -= OnItemsCollectionChanged;
            itemsSourceCollection = null;
        }
        
    }

    private void UnsubscribeToSizeChanged()
    {
        // Cancela a inscrição no SizeChanged do WrapPanel
        this.AssociatedObject.SizeChanged -= this.OnSizeChanged;
    }

    private void OnInnerCollectionChanged(object? d, NotifyCollectionChangedEventArgs __)
    {
        TriggerCalculation();
    }

    private void OnItemsCollectionChanged(object? d, NotifyCollectionChangedEventArgs __)
    {
        TriggerCalculation();
    }

    private void OnSizeChanged(object d, EventArgs __)
    {
        TriggerCalculation();
    }

    /// <summary>
    /// Each change cancels the pending pass and starts a new one, so a burst of changes ends in one
    /// calculation with the latest layout.
    /// </summary>
    private void TriggerCalculation()
    {
        CancelActiveCalculation();
        // o token source do cancelamento de uma chamada assincrona
        cancellationTokenOnCalculation = new CancellationTokenSource();
        this.CalculateItemPositionsAsync(cancellationTokenOnCalculation.Token);
    }

    private void CancelActiveCalculation()
    {
        // Cancellation only happens while a pass is pending; once isCalculating is false, the
        // previous token source is replaced without Cancel or Dispose.
        if (this.isCalculating)
        {
            // se exite uma chamada assincrona pode-se cancelala e decartar o token
            this.cancellationTokenOnCalculation?.Cancel();
            this.cancellationTokenOnCalculation?.Dispose();
            this.cancellationTokenOnCalculation = null;
            this.isCalculating = false;
        }
    }

    /// <summary>
    /// Calcula todas as posições dos controles dentro do <see cref="WrapPanel"/>
    /// </summary>
    /// <remarks>
    /// Está usando o conceito de coordenadas no WPF. Onde a cordenada (0,0) esta no canto superior esquerdo, e os valores 
    /// aumentam conforme caminha até o canto inferior direito. Assim valores de X aumentam da esquerda para a direita, 
    /// e de Y aumentam de cima para baixo. Então, se temos dois pontos (0, 0) e (2, 1), o ponto (0, 0) está no topo e para 
    /// na esquerda do que o ponto (2, 1).
    /// </remarks>
    private async void CalculateItemPositionsAsync(CancellationToken cancellationToken)
    {
        // The method is async void, so every exception other than cancellation escapes to the
        // dispatcher instead of the caller.
        try
        {
            isCalculating = true;
            // Recolhe o task e agenda como delay para calcular as posições dos controles
            await Task.Delay(1, cancellationToken: cancellationToken);
            cancellationToken.ThrowIfCancellationRequested();
            CalculateItemPositions();
        }
        catch (OperationCanceledException)
        {
            // ignore
        }
        finally
        {
            // Cleared even on cancellation, so CancelActiveCalculation does not cancel a source
            // that has already finished.
            isCalculating = false;
        }
    }

    /// <summary>
    /// Calcula todas as posições dos controles dentro do <see cref="WrapPanel"/>
    /// </summary>
    /// <remarks>
    /// Está usando o conceito de coordenadas no WPF. Onde a cordenada (0,0) esta no canto superior esquerdo, e os valores 
    /// aumentam conforme caminha até o canto inferior direito. Assim valores de X aumentam da esquerda para a direita, 
    /// e de Y aumentam de cima para baixo. Então, se temos dois pontos (0, 0) e (2, 1), o ponto (0, 0) está no topo e para 
    /// na esquerda do que o ponto (2, 1).
    /// </remarks>
    private void CalculateItemPositions()
    {
        // Rows are told apart only by the Y offset of each child's top-left corner relative to the
        // panel.
        WrapPanel wrapPanel = this.AssociatedObject;
        List<UIElement> items = wrapPanel.Children.Cast<UIElement>().ToList();
        if (items.Count == 0)
        {
            return;
        }

        // Calcular qual a altura da linha inicial
        var firstItemPosition = items[0].TransformToVisual(wrapPanel).Transform(new Point(0, 0));
        // Starting from the first item's own Y; item 0 and the items that start a later row get
        // IsFirstInRow = true.
        double firstRowHeight = firstItemPosition.Y;

        for (int i = 0; i < items.Count; i++)
        {
            var current = items[i];
            var currentItemPosition = current.TransformToVisual(wrapPanel).Transform(new Point(0, 0));
            // Exact double comparison: children in one row must share the same top Y, so alignment
            // that offsets an item inside its row makes it count as a new row.
            if (i == 0 || currentItemPosition.Y != firstRowHeight)
            {
                // Linha não é a mesma, atualizar e usar esta como primeira
                WrapPanelExtensions.SetIsFirstInRow(current, value: true);
                firstRowHeight = currentItemPosition.Y;
            }
            else
            {
                // Se for a mesma, não é a primeira
                WrapPanelExtensions.SetIsFirstInRow(current, value: false);
            }

            // Checar se é o último de uma linha
            if ((i + 1) < items.Count)
            {
                var nextItemPosition = items[i + 1].TransformToVisual(wrapPanel).Transform(new Point(0, 0));
                // Compared with the current row's Y, which was just updated for this item, so the
                // test is against the row this item belongs to.
                if (nextItemPosition.Y != firstRowHeight)
                {
                    // A próxima linha tem uma posição diferente, esta deve ser a última da primeira linha
                    WrapPanelExtensions.SetIsLastInRow(current, value: true);
                }
                else
                {
                    // Continua na mesma linha
                    WrapPanelExtensions.SetIsLastInRow(current, value: false);
                }
            }
            else
            {
                // Não tem outro viewItem, é o último da lista - e da linha
                WrapPanelExtensions.SetIsLastInRow(current, value: true);
            }
        }
    }

    #endregion
}
