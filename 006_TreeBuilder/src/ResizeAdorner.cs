using System;
using System.Linq;
using System.Windows.Documents;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Drarenor.Controls;

namespace TreeBuilder
{
    /// <summary>
    /// Resize adorner, permet de renseigner des graphiques (thumb) autour de l'element graphique de paramètre.
    /// </summary>
    public class ResizeAdorner : Adorner
    {
        /// <summary>
        /// These fields are filled through BuildThumb's ref parameter. Their order in Children is
        /// the order of the BuildThumb calls.
        /// </summary>
        public Thumb TopLeft;
        public Thumb Top;
        public Thumb TopRight;
        public Thumb Right;
        public Thumb BottomRight;
        public Thumb Bottom;
        public Thumb BottomLeft;
        public Thumb Left;
        public VisualCollection Children;
        public static readonly DependencyProperty IsActiveProperty = DependencyProperty.Register("IsActive", typeof (bool), typeof (ResizeAdorner),
                                                                                                 new PropertyMetadata(false));

        /// <summary>
        /// The visual children are exactly Children. A thumb that is not in that collection is
        /// neither rendered nor hit-tested.
        /// </summary>
        protected override int VisualChildrenCount
        {
            get { return Children.Count; }
        }

        protected override Visual GetVisualChild(int index)
        {
            return Children[index];
        }

        double UpperPanelHeight { get; set; }

        private NodeFrame Frame { get; set; }

        private Size MinSize { get; set; }

        private Size? InitSize { get; set; }

        private Point? InitPosition { get; set; }

        /// <summary>
        /// Constructeur de l'adorner.
        /// </summary>
        /// <param name="adornedElement">Element graphique ou le connecter.</param>
        public ResizeAdorner(UIElement adornedElement, NodeFrame nodeAdorned, double upperPanelHeight, Size minSize)
            : base(adornedElement)
        {
            Frame = nodeAdorned;
            UpperPanelHeight = upperPanelHeight;
            MinSize = minSize;

            // Children must exist before the first BuildThumb call, which appends to it.
            Children = new VisualCollection(this);

            // Attention à bien ajouter les thumb dans un ordre respectant le sens de parcours trigo !
            // Comme ça GetVisualChild et ArrangeOverride peuvent se baser sur Children[i] au lieu de Children['Nom du thumb'] 
            BuildThumb(ref TopLeft, Cursors.ScrollNW, (obj, e) => MoveAndResize(e.HorizontalChange, e.VerticalChange, verticalMove: true, horizontalMove: true));
            // verticalMove true means the top edge moves, and horizontalMove true means the left
            // edge moves. Top and Bottom pass 0 for x, and Left and Right pass 0 for y, so the
            // other axis stays fixed.
            BuildThumb(ref Top, Cursors.ScrollNS, (obj, e) => MoveAndResize(0, e.VerticalChange, verticalMove: true, horizontalMove: false));
            BuildThumb(ref TopRight, Cursors.ScrollNE, (obj, e) => MoveAndResize(e.HorizontalChange, e.VerticalChange, verticalMove: true, horizontalMove: false));
            BuildThumb(ref Right, Cursors.ScrollWE, (obj, e) => MoveAndResize(e.HorizontalChange, 0, verticalMove: false, horizontalMove: false));
            BuildThumb(ref BottomRight, Cursors.ScrollSE, (obj, e) => MoveAndResize(e.HorizontalChange, e.VerticalChange, verticalMove: false, horizontalMove: false));
            BuildThumb(ref Bottom, Cursors.ScrollNS, (obj, e) => MoveAndResize(0, e.VerticalChange, verticalMove: false, horizontalMove: false));
            BuildThumb(ref BottomLeft, Cursors.ScrollSW, (obj, e) => MoveAndResize(e.HorizontalChange, e.VerticalChange, verticalMove: false, horizontalMove: true));
            BuildThumb(ref Left, Cursors.ScrollWE, (obj, e) => MoveAndResize(e.HorizontalChange, 0, verticalMove: false, horizontalMove: true));

            // Une fois la phase de resize terminé, on vient appeler la méthode qui calculera la différence et qui mettra en place les actions associées.
            foreach (var thumb in Children.OfType<Thumb>())
            {
                // DragStarted takes the snapshot that DragCompleted reads. Without it,
                // InitSize.Value would throw on the first completed drag.
                thumb.DragStarted += (obj, args) => OnDragStart();
                thumb.DragCompleted += (obj, args) => OnDragCompleted(args);
            }
        }

        public event Action<UndoableAction> MoveAndResizeComplete;

        protected virtual void OnMoveAndResizeComplete(UndoableAction obj)
        {
            // The local copy means a handler removed between the null test and the call cannot
            // cause a null reference.
            Action<UndoableAction> action = MoveAndResizeComplete;
            if (action != null) action.Invoke(obj);
        }


        /// <summary>
        /// Méthode qui va modifier la bordure selon le mouvement du curseur (resize des composants).
        /// </summary>
        /// <param name="xDelta">Delta suivant les X.</param>
        /// <param name="yDelta">Delta suivant les Y.</param>
        /// <param name="verticalMove">true si changement à partir du dessus, false si changement à partir du dessous.</param>
        /// <param name="horizontalMove">true si changement à partir de la gauche, false si changement à partir de la droite.</param>
        public void MoveAndResize(double xDelta, double yDelta, bool verticalMove = false, bool horizontalMove = false)
        {
            // Si mouvement horizontal à gauche, le delta est la variation opposée. (le delta donné correspond au mouvement depuis la droite, en prenant une valeure absolue indépendante du sens)
            double hDelta = (horizontalMove) ? -xDelta : xDelta;
            // For example, dragging the top edge up by 10 gives yDelta = -10 and vDelta = +10, so
            // the height grows by 10.
            double vDelta = (verticalMove) ? -yDelta : yDelta;

            // Each DragDelta is added to the current frame size, so deltas add up over one drag.
            // Width and height never go below MinSize.
            double nWidth = Math.Max(MinSize.Width, Frame.Size.Width + hDelta);
            double nHeight = Math.Max(MinSize.Height, Frame.Size.Height + vDelta);
            // The edge moves by what the size really changed, so a clamped size keeps the frame in
            // place.
            hDelta = nWidth - Frame.Size.Width;
            vDelta = nHeight - Frame.Size.Height;

            Frame.Size = new Size(nWidth, nHeight);

            // Assez compexe ici de mettre une position fixe. 
            // Déjà il faut utiliser la position du bord de la figure (Location retourne le borde haut-gauche). Or Left n'est ici pas relatif à tout le canvas, mais seulement aux parents directs (FrameView).
            // Et quand on dit relatif au parents direct, ça veut dire que si mon cadre contient une classe qui elle même contient une classe, et que je sélectionne cette dernière, c'est la classe intermédiaire que je vais considérer pour éffectué mes calcul. Me baser sur la dernière classe est donc impossible car elle n'est pas contenue directement dans mon cadre (NodeFrame)
            // La seule autre solution est donc de recalculer la position de la Frame par rapport à tout le canvas pour pouvoir conserver l'écart lors du resize. (mais comme il y a un scrollViewer dans une fenêtre scalable avec un zoom... c'est une joie innommable)
            double newX = Frame.TopCenter.X + ((horizontalMove) ? -hDelta : hDelta) / 2;
            // TopCenter is the middle of the top edge, so moving it by half of the width change
            // keeps the opposite side in place. Dragging the right edge +10 gives width +10 and
            // centre +5, and the left edge stays put. Dragging the left edge -10 gives width +10 and
            // centre -5, and the right edge stays put. Y moves only for top-edge drags, so
            // bottom-edge drags keep the top fixed.
            double newY = (!verticalMove) ? Frame.TopCenter.Y : Frame.TopCenter.Y - vDelta;

            Frame.TopCenter = new Point(newX, newY);
        }

        /// <summary>
        /// Méthode qui va être appelé à la fin du drag, va lancer l'action associée
        /// </summary>
        /// <param name="e">L'argument associé permet de savoir si le drag s'est terminé normalement ou si il a été annulé (bordure de l'écran + triggers) </param>
        private void OnDragCompleted(DragCompletedEventArgs e)
        {
            // Si le drag a été annulé, on restaure la position et les dimensions d'initiales.
            if (e.Canceled)
            {
                // A cancelled drag restores the snapshot from OnDragStart, which discards every
                // delta applied during this drag.
                Frame.Size = InitSize.Value;
                Frame.TopCenter = InitPosition.Value;

                // On rénitialise ensuite les valeurs.
                InitPosition = null;
                InitSize = null;
            }
            else
            {
                // Dans le cas contraire, on applique l'action correspondante.
                MoveNodeAction moveAction = new MoveNodeAction(Frame, Frame.TopCenter, InitPosition.Value);
                // The whole drag is reported once, as a single combined move-and-resize action,
                // rather than once per DragDelta.
                SizeChangedAction sizeAction = new SizeChangedAction(Frame, InitSize.Value, Frame.Size);
                CombinedAction complete = new CombinedAction(moveAction, sizeAction);
                OnMoveAndResizeComplete(complete);
            }
        }

        /// <summary>
        /// Méthode qui va être appelé au départ du drag, va sauvegarder la position initiale de l'objet.
        /// </summary>
        private void OnDragStart()
        {
            // This snapshot is taken before the first DragDelta of the drag.
            InitSize = Frame.Size;
            InitPosition = Frame.TopCenter;
        }

        /// <summary>
        /// Méthode pour construire les thumbs, utile pour factoriser du code.
        /// </summary>
        /// <param name="thumb">Le parametre passé en ref.</param>
        /// <param name="customizedCursor">Le curseur prit par le thumb lorsqu'il est survolé.</param>
        /// <param name="action">Action défini au moment du drag sur le thumb en question.</param>
        private void BuildThumb(ref Thumb thumb, Cursor customizedCursor, DragDeltaEventHandler action)
        {
            // SI il n'est pas null, on arrête.
            if (thumb != null) return;

            // Each new thumb gets its DragDelta handler and is appended to Children. When the
            // field is already set, neither happens.
            thumb = new Thumb();
            thumb.Cursor = customizedCursor;

            // QoL : Un thumb de la bonne taille (10sec) et avec des couleur sympathique.
            thumb.Height = thumb.Width = 10;
            // Each thumb is a 10 by 10 square at 40% opacity.
            thumb.Opacity = 0.4;
            thumb.Background = new SolidColorBrush(Colors.MediumBlue);

            thumb.DragDelta += action;
            Children.Add(thumb);
        }

        /// <summary>
        /// Propriété qui stipule si l'adorner est actif ou non.
        /// </summary>
        public bool IsActive
        {
            get { return (bool) GetValue(IsActiveProperty); }
            set { SetValue(IsActiveProperty, value); }
        }

        /// <summary>
        /// Méthode qui permet de disposer les thumb positionnés sur la bordure de l'objet graphique ou l'adorner est collé.
        /// </summary>
        /// <param name="finalSize">finalSize.</param>
        /// <returns>Size.</returns>
        protected override Size ArrangeOverride(Size finalSize)
        {
            // Thumbs are centred on the corners and edge midpoints of the adorned element's
            // desired size, and each box takes the adorner's own DesiredSize. For an element of
            // 100 by 60 and a box of 10 by 10, Top sits at x 45, and Right sits at x 95, y 25.
            double desiredWidth = AdornedElement.DesiredSize.Width;
            double desiredHeight = AdornedElement.DesiredSize.Height;

            double width = DesiredSize.Width;
            double height = DesiredSize.Height;

            TopLeft.Arrange(new Rect(-width / 2, -height / 2, width, height));
            Top.Arrange(new Rect(desiredWidth / 2 - width / 2, -height / 2, width, height));
            TopRight.Arrange(new Rect(desiredWidth - width / 2, -height / 2, width, height));
            Right.Arrange(new Rect(desiredWidth - width / 2, desiredHeight / 2 - height / 2, width, height));
            BottomLeft.Arrange(new Rect(-width / 2, desiredHeight - height / 2, width, height));
            Bottom.Arrange(new Rect(desiredWidth / 2 - width / 2, desiredHeight - height / 2, width, height));
            BottomRight.Arrange(new Rect(desiredWidth - width / 2, desiredHeight - height / 2, width, height));
            Left.Arrange(new Rect(-width / 2, desiredHeight / 2 - height / 2, width, height));

            // finalSize is returned unchanged.
            return finalSize;
        }
    }
}
